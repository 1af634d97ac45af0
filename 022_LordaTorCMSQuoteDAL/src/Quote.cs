/*
 * Data access for per-site quote tables named "Quote" plus the site ID, writing rows through SQL
 * text that SqlString and FieldValue build for the connection's database type. Each data method
 * first calls Load. On first use for a site, Load reads that table's IDs into a per-site cache in
 * _dataIndex. If that read fails and the table is not found, it creates the table and its indexes
 * and caches an empty set. Add picks the lowest free ID from that cache under _dataLock and
 * records the new ID there after inserting. The update methods change columns by ID, ID list, Url
 * or channel, and a non-zero transaction ID from the constructor binds every connection to that
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using LordaTor.DBUtility;

namespace LordaTor.CMSQuote.DAL
{
	/// <summary>
	/// CMS.DAL
	/// </summary>
	public partial class Quote
	{
		#region Fields
		/// <summary>
		/// Zero means no transaction; any other value is handed to ConnectionPool so statements
		/// from this instance join that transaction. Only the constructor sets it.
		/// </summary>
		private int _transactionID=0;
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public Quote()
		{}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="transactionID">Transaction ID</param>
		public Quote(int transactionID)
		{
			// Passing 0 here behaves the same as the parameterless constructor.
			_transactionID=transactionID;
		}
		
		#region Methods

		/// <summary>
		/// Resolves the site's connection name through _site, then asks the pool for either a plain
		/// connection or one bound to _transactionID. Every query in this class goes through here,
		/// so all methods of one instance make the same transaction choice.
		/// </summary>
		private Connection GetConnection(int siteID)
		{
			if(_transactionID==0)
			{
				return ConnectionPool.GetConnection(_site.GetConnectionName(siteID));
			}
			else
			{
				return ConnectionPool.GetConnection(_site.GetConnectionName(siteID),_transactionID);
			}
		}
		#region Private Method
		/// <summary>
		/// Fills the per-site ID cache once per site using double-checked locking. The outer
		/// ContainsKey skips _dataLock on the common path, and the inner one stops two threads that
		/// both passed the first check from loading the same site twice. If _site.Exists is false,
		/// nothing is cached and the method returns quietly, so the next call tries again.
		/// </summary>
		private void Load(int siteID)
		{
			if(!_dataIndex.ContainsKey(siteID))
			{
				lock(_dataLock)
				{
					if(!_dataIndex.ContainsKey(siteID))
					{
						if(_site.Exists(siteID))
						{
							Connection conn=GetConnection(siteID);
							// Reads the table ordered by ID ascending; several columns are
							// requested but only ID is copied into the cache below.
							string sqlString=SqlString.SelectTop(conn.Type,"Quote" + siteID,"ID,IsImage,IsMedia,IsOther,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished",null,"ID asc",false,0,"ID");
							try
							{
								// Any exception from here on, including one from a missing table,
								// lands in the catch block, which decides whether to create the
								// table.
								DataTable dataTable=conn.SelectTop(sqlString);
								Model.Quote quote=null;

								// The rows are copied into a local cache first, and the key is
								// added only once every row has been read.
								Dictionary<int,Model.Quote> quoteIndex=new Dictionary<int,Model.Quote>();
								// A null result leaves quoteIndex empty, and the site is still
								// cached as having no quotes.
								if(dataTable!=null)
								{
									for(int i=0;i<dataTable.Rows.Count;i++)
									{
										quote=new Model.Quote();

										// Convert.ToInt32 throws on a DBNull ID, which sends
										// control to the catch block; there the table is found to
										// exist, so the error is rethrown.
										quote.ID=System.Convert.ToInt32(dataTable.Rows[i]["ID"]);

										// Dictionary.Add throws on a repeated ID; every CREATE
										// TABLE below declares ID as the primary key, which keeps
										// IDs unique in tables made here.
										quoteIndex.Add(quote.ID,quote);
									}

									dataTable.Dispose();
								}
								_dataIndex.Add(siteID,quoteIndex);
							}
							catch(Exception ex)
							{
								// Recovery path: treats the failure as a missing table only if
								// "Quote"+siteID is absent from the connection's tables and views.
								bool isCreateTable=false;

								string[] tableNames=conn.ShowTablesAndViews();

								// A null list is taken to mean no tables exist, so creation goes
								// ahead.
								if(tableNames==null)
								{
									isCreateTable=true;
								}
								else
								{
									// Case-insensitive scan; the flag is set only when the last
									// entry is reached without a match. Example for site 3: with
									// {"news3","QUOTE3"} the loop breaks at QUOTE3 and the error
									// is rethrown; with {"news3"} it reaches the last index and
									// sets the flag. An empty array runs no iterations, leaving
									// the flag false.
									for(int i=0;i<tableNames.Length;i++)
									{
										if(tableNames[i].ToLower()==("Quote" + siteID).ToLower())
										{
											break;
										}
										else
										{
											if(i==tableNames.Length-1)
											{
												isCreateTable=true;
											}
										}
									}
								}

								if(isCreateTable)
								{
									// The CREATE TABLE text is chosen by connection type because
									// column types differ per database, such as bit flags here,
									// int(11) on MySQL and number(1,0) on Oracle.
									if(conn.Type==ConnectionType.SqlServer)
									{
										StringBuilder strSql=new StringBuilder();
										strSql.Append("CREATE TABLE Quote"+siteID+"(");
										strSql.Append("ID integer not null,");
										strSql.Append("ChannelID integer not null,");
										strSql.Append("Title nvarchar(50) not null,");
										strSql.Append("TitleStyle nvarchar(50) null,");
										strSql.Append("IsImage bit not null,");
										strSql.Append("IsMedia bit not null,");
										strSql.Append("IsOther bit not null,");
										strSql.Append("Url varchar(255) not null,");
										strSql.Append("WapUrl varchar(255) not null,");
										strSql.Append("CreateDate datetime not null,");
										strSql.Append("UpdateDate datetime not null,");
										strSql.Append("Source nvarchar(50) null,");
										strSql.Append("Author nvarchar(50) null,");
										strSql.Append("Summary nvarchar(255) null,");
										strSql.Append("ImageUrl varchar(150) null,");
										strSql.Append("Tags nvarchar(100) null,");
										strSql.Append("TopNumber integer not null,");
										strSql.Append("IsDeleted bit not null,");
										strSql.Append("IsChecked bit not null,");
										strSql.Append("IsPassed bit not null,");
										strSql.Append("IsPublished bit not null,");
										strSql.Append("NoPassedReason nvarchar(255) null,");
										strSql.Append("CreateAccountID integer not null,");
										strSql.Append("CreateAccountName nvarchar(50) not null,");
										strSql.Append("UpdateAccountID integer not null,");
										strSql.Append("UpdateAccountName nvarchar(50) not null,");
										strSql.Append("PRIMARY KEY(ID)");
										strSql.Append(")");

										conn.CreateTable(strSql.ToString());
									}
									else if(conn.Type==ConnectionType.SqlServer)
									{
										StringBuilder strSql=new StringBuilder();
										strSql.Append("CREATE TABLE Quote"+siteID+"(");
										strSql.Append("ID int primary key,");
										strSql.Append("ChannelID int not null,");
										strSql.Append("Title nvarchar(50) not null,");
										strSql.Append("TitleStyle nvarchar(50) null,");
										strSql.Append("IsImage bit not null,");
										strSql.Append("IsMedia bit not null,");
										strSql.Append("IsOther bit not null,");
										strSql.Append("Url varchar(255) not null,");
										strSql.Append("WapUrl varchar(255) not null,");
										strSql.Append("CreateDate datetime not null,");
										strSql.Append("UpdateDate datetime not null,");
										strSql.Append("Source nvarchar(50) null,");
										strSql.Append("Author nvarchar(50) null,");
										strSql.Append("Summary nvarchar(255) null,");
										strSql.Append("ImageUrl varchar(150) null,");
										strSql.Append("Tags nvarchar(100) null,");
										strSql.Append("TopNumber int not null,");
										strSql.Append("IsDeleted bit not null,");
										strSql.Append("IsChecked bit not null,");
										strSql.Append("IsPassed bit not null,");
										strSql.Append("IsPublished bit not null,");
										strSql.Append("NoPassedReason nvarchar(255) null,");
										strSql.Append("CreateAccountID int not null,");
										strSql.Append("CreateAccountName nvarchar(50) not null,");
										strSql.Append("UpdateAccountID int not null,");
										strSql.Append("UpdateAccountName nvarchar(50) not null");
										strSql.Append(")");

										conn.CreateTable(strSql.ToString());
									}
									else if(conn.Type==ConnectionType.MySql)
									{
										// MySQL form: plain varchar replaces nvarchar, and
										// nullable text columns are declared with default null.
										StringBuilder strSql=new StringBuilder();
										strSql.Append("CREATE TABLE Quote"+siteID+"(");
										strSql.Append("ID int(11) not null,");
										strSql.Append("ChannelID int(11) not null,");
										strSql.Append("Title varchar(50) not null,");
										strSql.Append("TitleStyle varchar(50) default null,");
										strSql.Append("IsImage bit not null,");
										strSql.Append("IsMedia bit not null,");
										strSql.Append("IsOther bit not null,");
										strSql.Append("Url varchar(255) not null,");
										strSql.Append("WapUrl varchar(255) not null,");
										strSql.Append("CreateDate datetime not null,");
										strSql.Append("UpdateDate datetime not null,");
										strSql.Append("Source varchar(50) default null,");
										strSql.Append("Author varchar(50) default null,");
										strSql.Append("Summary varchar(255) default null,");
										strSql.Append("ImageUrl varchar(150) default null,");
										strSql.Append("Tags varchar(100) default null,");
										strSql.Append("TopNumber int(11) not null,");
										strSql.Append("IsDeleted bit not null,");
										strSql.Append("IsChecked bit not null,");
										strSql.Append("IsPassed bit not null,");
										strSql.Append("IsPublished bit not null,");
										strSql.Append("NoPassedReason varchar(255) default null,");
										strSql.Append("CreateAccountID int(11) not null,");
										strSql.Append("CreateAccountName varchar(50) not null,");
										strSql.Append("UpdateAccountID int(11) not null,");
										strSql.Append("UpdateAccountName varchar(50) not null,");
										strSql.Append("PRIMARY KEY(ID)");
										strSql.Append(")");

										conn.CreateTable(strSql.ToString());
									}
									else if(conn.Type==ConnectionType.Oracle)
									{
										// Oracle form: flags are number(1,0), dates use date, text
										// uses varchar2/nvarchar2, and ID is number(19,0) with an
										// inline primary key.
										StringBuilder strSql=new StringBuilder();
										strSql.Append("CREATE TABLE Quote"+siteID+"(");
										strSql.Append("ID number(19,0) primary key,");
										strSql.Append("ChannelID number(10,0) not null,");
										strSql.Append("Title nvarchar2(50) not null,");
										strSql.Append("TitleStyle nvarchar2(50) default null,");
										strSql.Append("IsImage number(1,0) not null,");
										strSql.Append("IsMedia number(1,0) not null,");
										strSql.Append("IsOther number(1,0) not null,");
										strSql.Append("Url varchar2(255) not null,");
										strSql.Append("WapUrl varchar2(255) not null,");
										strSql.Append("CreateDate date not null,");
										strSql.Append("UpdateDate date not null,");
										strSql.Append("Source nvarchar2(50) default null,");
										strSql.Append("Author nvarchar2(50) default null,");
										strSql.Append("Summary nvarchar2(255) default null,");
										strSql.Append("ImageUrl varchar2(150) default null,");
										strSql.Append("Tags nvarchar2(100) default null,");
										strSql.Append("TopNumber number(10,0) not null,");
										strSql.Append("IsDeleted number(1,0) not null,");
										strSql.Append("IsChecked number(1,0) not null,");
										strSql.Append("IsPassed number(1,0) not null,");
										strSql.Append("IsPublished number(1,0) not null,");
										strSql.Append("NoPassedReason nvarchar2(255) default null,");
										strSql.Append("CreateAccountID number(10,0) not null,");
										strSql.Append("CreateAccountName nvarchar2(50) not null,");
										strSql.Append("UpdateAccountID number(10,0) not null,");
										strSql.Append("UpdateAccountName nvarchar2(50) not null");
										strSql.Append(")");

										conn.CreateTable(strSql.ToString());
									}

									// Indexes are added once the table exists: a composite
									// TopIndex over TopNumber ascending then CreateDate and ID
									// descending, plus single-column indexes on ChannelID, Title,
									// CreateDate and UpdateDate.
									conn.CreateIndex(SqlString.CreateIndex(conn.Type,"Quote" + siteID,"TopIndex","TopNumber asc,CreateDate desc,ID desc",false));

									conn.CreateIndex(SqlString.CreateIndex(conn.Type,"Quote" + siteID,"ChannelID","ChannelID asc",false));

									conn.CreateIndex(SqlString.CreateIndex(conn.Type,"Quote" + siteID,"Title","Title asc",false));

									conn.CreateIndex(SqlString.CreateIndex(conn.Type,"Quote" + siteID,"CreateDate","CreateDate asc",false));

									conn.CreateIndex(SqlString.CreateIndex(conn.Type,"Quote" + siteID,"UpdateDate","UpdateDate asc",false));

									// A freshly created table has no rows, so an empty cache is
									// stored and the first Add for this site gets ID 1.
									_dataIndex.Add(siteID,new Dictionary<int,Model.Quote>());
								}
								else
								{
									// When the table does exist, the original failure goes back to
									// the caller and the site stays uncached, so the next call
									// retries the load.
									throw ex;
								}
							}
						}
					}
				}
			}
		}
		#endregion
		#region Add
		/// <summary>
		/// Increases a data record
		/// </summary>
		public void Add(int siteID,int channelID,string title,string titleStyle,bool isImage,bool isMedia,bool isOther,string url,string wapUrl,DateTime createDate,DateTime updateDate,string source,string author,string summary,string imageUrl,string tags,int topNumber,bool isDeleted,bool isChecked,bool isPassed,bool isPublished,string noPassedReason,int createAccountID,string createAccountName,int updateAccountID,string updateAccountName)
		{
			// Makes sure the site's cache entry is present before _dataIndex[siteID] is read
			// below; when _site reports the site as unknown, Load adds no entry.
			Load(siteID);

			// ID choice, insert and cache update all happen under _dataLock, so two concurrent
			// Adds cannot pick the same ID.
			lock(_dataLock)
			{
			int id;

			id=1;

			Dictionary<int,Model.Quote> quoteIndex=_dataIndex[siteID];

			// Picks the lowest positive ID not in the cache, filling gaps. Example: cached IDs
			// {1,2,4} make the loop test 1 and 2 and stop at 3, so the new row gets ID 3; an empty
			// cache gives 1.
			while(quoteIndex.ContainsKey(id))
			{
				id++;
			}

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			// The column-name array and the value array must stay the same length and in matching
			// order, 26 against 26; each value is rendered by FieldValue for the connection type.
			string sqlString=SqlString.Insert(connType,tableName,new string[26]{"ID","ChannelID","Title","TitleStyle","IsImage","IsMedia","IsOther","Url","WapUrl","CreateDate","UpdateDate","Source","Author","Summary","ImageUrl","Tags","TopNumber","IsDeleted","IsChecked","IsPassed","IsPublished","NoPassedReason","CreateAccountID","CreateAccountName","UpdateAccountID","UpdateAccountName"},new string[26]{FieldValue.Int(conn.Type,id),FieldValue.Int(conn.Type,channelID),FieldValue.String(conn.Type,title),FieldValue.String(conn.Type,titleStyle),FieldValue.Bool(conn.Type,isImage),FieldValue.Bool(conn.Type,isMedia),FieldValue.Bool(conn.Type,isOther),FieldValue.String(conn.Type,url),FieldValue.String(conn.Type,wapUrl),FieldValue.DateTime(conn.Type,createDate),FieldValue.DateTime(conn.Type,updateDate),FieldValue.String(conn.Type,source),FieldValue.String(conn.Type,author),FieldValue.String(conn.Type,summary),FieldValue.String(conn.Type,imageUrl),FieldValue.String(conn.Type,tags),FieldValue.Int(conn.Type,topNumber),FieldValue.Bool(conn.Type,isDeleted),FieldValue.Bool(conn.Type,isChecked),FieldValue.Bool(conn.Type,isPassed),FieldValue.Bool(conn.Type,isPublished),FieldValue.String(conn.Type,noPassedReason),FieldValue.Int(conn.Type,createAccountID),FieldValue.String(conn.Type,createAccountName),FieldValue.Int(conn.Type,updateAccountID),FieldValue.String(conn.Type,updateAccountName)});

			// If the insert throws, the cache update below is skipped, so the chosen ID stays free
			// for the next attempt.
			conn.Insert(sqlString);

			// Only the ID is set on the cached model, as in Load.
			Model.Quote quote=new Model.Quote();

			quote.ID=id;

			_dataIndex[siteID].Add(id,quote);
			}
		}


		#endregion
		#region DecTopNumber

		/// <summary>
		/// Lowers one row's TopNumber by one with an in-database expression, so the result comes
		/// from the stored value rather than from a value read by this process. An ID matching no
		/// row changes nothing.
		/// </summary>
		public int DecTopNumber(int siteID,int id)
		{
			Load(siteID);

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			string sqlString=SqlString.Update(connType,tableName,new string[1]{"TopNumber"},new string[1]{"TopNumber-1"},"ID="+FieldValue.Int(conn.Type,id));

			return conn.Update(sqlString);
		}

		/// <summary>
		/// Shifts every quote in one channel whose TopNumber lies in the inclusive range begin..end
		/// down by one. Example: channel 7, begin 2, end 5 turns TopNumber values 2, 3, 4, 5 into
		/// 1, 2, 3, 4, while rows at 1 or 6 are untouched. If begin is greater than end, no row
		/// matches.
		/// </summary>
		public int DecTopNumber(int siteID,int channelID,int beginTopNumber,int endTopNumber)
		{
			Load(siteID);

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			string sqlString=SqlString.Update(connType,tableName,new string[1]{"TopNumber"},new string[1]{"TopNumber-1"},"ChannelID="+FieldValue.Int(conn.Type,channelID)+" and TopNumber<="+FieldValue.Int(conn.Type,endTopNumber)+" and TopNumber>="+FieldValue.Int(conn.Type,beginTopNumber));

			return conn.Update(sqlString);
		}
		#endregion
		#region IncTopNumber
		/// <summary>
		/// Single-row counterpart of DecTopNumber: adds one to the stored TopNumber in the
		/// database.
		/// </summary>
		public int IncTopNumber(int siteID,int id)
		{
			Load(siteID);

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			string sqlString=SqlString.Update(connType,tableName,new string[1]{"TopNumber"},new string[1]{"TopNumber+1"},"ID="+FieldValue.Int(conn.Type,id));

			return conn.Update(sqlString);
		}
		#endregion
		#region UpdateTopNumber
		/// <summary>
		/// Sets TopNumber to an absolute value, unlike the Inc/Dec methods, which adjust the stored
		/// value.
		/// </summary>
		public int UpdateTopNumber(int siteID,int id,int topNumber)
		{
			Load(siteID);

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			string sqlString=SqlString.Update(connType,tableName,new string[1]{"TopNumber"},new string[1]{FieldValue.Int(conn.Type,topNumber)},"ID="+FieldValue.Int(conn.Type,id));

			return conn.Update(sqlString);
		}
		#endregion
		#region UpdateIsDeleted
		/// <summary>
		/// Only flips the IsDeleted flag; the row stays in the table and its ID stays in the cache,
		/// so Add still treats that ID as taken.
		/// </summary>
		public int UpdateIsDeleted(int siteID,int id,bool isDeleted)
		{
			Load(siteID);

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			string sqlString=SqlString.Update(connType,tableName,new string[1]{"IsDeleted"},new string[1]{FieldValue.Bool(conn.Type,isDeleted)},"ID="+FieldValue.Int(conn.Type,id));

			return conn.Update(sqlString);
		}

		/// <summary>
		/// Same flag update for many rows in one statement, using an ID in(...) list built by
		/// FieldValue.Ints.
		/// </summary>
		public int UpdateIsDeleted(int siteID,int[] ids,bool isDeleted)
		{
			Load(siteID);

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			string sqlString=SqlString.Update(connType,tableName,new string[1]{"IsDeleted"},new string[1]{FieldValue.Bool(conn.Type,isDeleted)},"ID in("+FieldValue.Ints(conn.Type,ids)+")");

			return conn.Update(sqlString);
		}
		#endregion
		#region UpdateIsDeletedByUrl
		/// <summary>
		/// Matches on Url rather than ID, so every row sharing that Url gets the flag.
		/// </summary>
		public int UpdateIsDeletedByUrl(int siteID,string url,bool isDeleted)
		{
			Load(siteID);

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			string sqlString=SqlString.Update(connType,tableName,new string[1]{"IsDeleted"},new string[1]{FieldValue.Bool(conn.Type,isDeleted)},"Url="+FieldValue.String(conn.Type,url));

			return conn.Update(sqlString);
		}
		#endregion
		#region UpdateIsChecked
		/// <summary>
		/// Sets IsChecked for the single row with this ID.
		/// </summary>
		public int UpdateIsChecked(int siteID,int id,bool isChecked)
		{
			Load(siteID);

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			string sqlString=SqlString.Update(connType,tableName,new string[1]{"IsChecked"},new string[1]{FieldValue.Bool(conn.Type,isChecked)},"ID="+FieldValue.Int(conn.Type,id));

			return conn.Update(sqlString);
		}

		/// <summary>
		/// Batch form over an ID in(...) list, shaped like the batch IsDeleted update.
		/// </summary>
		public int UpdateIsChecked(int siteID,int[] ids,bool isChecked)
		{
			Load(siteID);

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			string sqlString=SqlString.Update(connType,tableName,new string[1]{"IsChecked"},new string[1]{FieldValue.Bool(conn.Type,isChecked)},"ID in("+FieldValue.Ints(conn.Type,ids)+")");

			return conn.Update(sqlString);
		}
		#endregion
		#region UpdateIsPassed

		/// <summary>
		/// Writes IsPassed and NoPassedReason in one statement, so the stored reason is overwritten
		/// on every call, including when isPassed is true.
		/// </summary>
		public int UpdateIsPassed(int siteID,int id,bool isPassed,string noPassedReason)
		{
			Load(siteID);

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			string sqlString=SqlString.Update(connType,tableName,new string[2]{"IsPassed","NoPassedReason"},new string[2]{FieldValue.Bool(conn.Type,isPassed),FieldValue.String(conn.Type,noPassedReason)},"ID="+FieldValue.Int(conn.Type,id));

			return conn.Update(sqlString);
		}

		/// <summary>
		/// Batch form: every listed row gets the same IsPassed value and the same reason text.
		/// </summary>
		public int UpdateIsPassed(int siteID,int[] ids,bool isPassed,string noPassedReason)
		{
			Load(siteID);

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			string sqlString=SqlString.Update(connType,tableName,new string[2]{"IsPassed","NoPassedReason"},new string[2]{FieldValue.Bool(conn.Type,isPassed),FieldValue.String(conn.Type,noPassedReason)},"ID in("+FieldValue.Ints(conn.Type,ids)+")");

			return conn.Update(sqlString);
		}
		#endregion
		#region UpdateIsPassed

		/// <summary>
		/// Changes only IsPassed and leaves any stored NoPassedReason as it was.
		/// </summary>
		public int UpdateIsPassed(int siteID,int id,bool isPassed)
		{
			Load(siteID);

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			string sqlString=SqlString.Update(connType,tableName,new string[1]{"IsPassed"},new string[1]{FieldValue.Bool(conn.Type,isPassed)},"ID="+FieldValue.Int(conn.Type,id));

			return conn.Update(sqlString);
		}

		/// <summary>
		/// Batch form of the flag-only update; reasons on the listed rows are kept.
		/// </summary>
		public int UpdateIsPassed(int siteID,int[] ids,bool isPassed)
		{
			Load(siteID);

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			string sqlString=SqlString.Update(connType,tableName,new string[1]{"IsPassed"},new string[1]{FieldValue.Bool(conn.Type,isPassed)},"ID in("+FieldValue.Ints(conn.Type,ids)+")");

			return conn.Update(sqlString);
		}
		#endregion
		#region UpdateIsPublished
		/// <summary>
		/// Sets IsPublished for one row regardless of its current value.
		/// </summary>
		public int UpdateIsPublished(int siteID,int id,bool isPublished)
		{
			Load(siteID);

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			string sqlString=SqlString.Update(connType,tableName,new string[1]{"IsPublished"},new string[1]{FieldValue.Bool(conn.Type,isPublished)},"ID="+FieldValue.Int(conn.Type,id));

			return conn.Update(sqlString);
		}

		/// <summary>
		/// Batch form over an ID list; like the single-row form, it has no condition on the current
		/// IsPublished value.
		/// </summary>
		public int UpdateIsPublished(int siteID,int[] ids,bool isPublished)
		{
			Load(siteID);

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			string sqlString=SqlString.Update(connType,tableName,new string[1]{"IsPublished"},new string[1]{FieldValue.Bool(conn.Type,isPublished)},"ID in("+FieldValue.Ints(conn.Type,ids)+")");

			return conn.Update(sqlString);
		}
		#endregion
		#region UpdateIsPublishedByUrl

		/// <summary>
		/// Url-based form that affects every row with that Url.
		/// </summary>
		public int UpdateIsPublishedByUrl(int siteID,string url,bool isPublished)
		{
			Load(siteID);

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			string sqlString=SqlString.Update(connType,tableName,new string[1]{"IsPublished"},new string[1]{FieldValue.Bool(conn.Type,isPublished)},"Url="+FieldValue.String(conn.Type,url));

			return conn.Update(sqlString);
		}
		#endregion
		#region UpdateIsPublishedByChannelID
		/// <summary>
		/// The extra IsPublished=!isPublished condition limits the update to rows in the channel
		/// whose flag differs, so rows already in the target state are not written. Example:
		/// publishing channel 4 where 3 of 5 rows are unpublished writes only those 3.
		/// </summary>
		public int UpdateIsPublishedByChannelID(int siteID,int channelID,bool isPublished)
		{
			Load(siteID);

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			string sqlString=SqlString.Update(connType,tableName,new string[1]{"IsPublished"},new string[1]{FieldValue.Bool(conn.Type,isPublished)},"ChannelID="+FieldValue.Int(conn.Type,channelID)+" and IsPublished="+FieldValue.Bool(conn.Type,!isPublished));

			return conn.Update(sqlString);
		}

		/// <summary>
		/// Same as the single-channel form across a ChannelID in(...) list, again skipping rows
		/// already in the target state.
		/// </summary>
		public int UpdateIsPublishedByChannelID(int siteID,int[] channelIDs,bool isPublished)
		{
			Load(siteID);

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			string sqlString=SqlString.Update(connType,tableName,new string[1]{"IsPublished"},new string[1]{FieldValue.Bool(conn.Type,isPublished)},"ChannelID in("+FieldValue.Ints(conn.Type,channelIDs)+") and IsPublished="+FieldValue.Bool(conn.Type,!isPublished));

			return conn.Update(sqlString);
		}

		/// <summary>
		/// Applies to the whole site table, again only to rows whose IsPublished differs from the
		/// requested value.
		/// </summary>
		public int UpdateIsPublishedBySiteID(int siteID,bool isPublished)
		{
			Load(siteID);

			Connection conn=GetConnection(siteID);
			ConnectionType connType=conn.Type;
			string tableName="Quote" + siteID;

			string sqlString=SqlString.Update(connType,tableName,new string[1]{"IsPublished"},new string[1]{FieldValue.Bool(conn.Type,isPublished)},"IsPublished="+FieldValue.Bool(conn.Type,!isPublished));

			return conn.Update(sqlString);
		}
		#endregion
		#endregion
	}
}
