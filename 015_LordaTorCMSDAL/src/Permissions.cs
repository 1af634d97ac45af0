/*
 * Keeps each site's permission rows in a static in-memory index shared by all instances and
 * threads. Each row is a channel, account and operation byte stored in a table named "Permissions"
 * plus the site number. Every public method first calls Load, which reads the site's whole table
 * once, or creates the table when the read fails and no such table is listed. Writers run their
 * SQL first and then update the index under the same lock, so the index matches the database only
 * for changes made through this class. Reads are answered from the index alone, and the site must
 * pass Site.Exists, or Load caches nothing and the callers' index lookups throw
 * KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;

using LordaTor.DBUtility;

namespace LordaTor.CMS.DAL
{
    public class Permissions
    {
        /// <summary>
        /// One lock for the whole index, across all instances and sites, taken by loading, every
        /// cache update and every read.
        /// </summary>
        private static object _dataLock = new object();
        private static Dictionary<int, SortedList<int, SortedList<int, List<byte>>>> _dataIndex = new Dictionary<int, SortedList<int, SortedList<int, List<byte>>>>();//第一层为SiteID，第二层为ChannelID，第三层为AccountID，对应一个操作列表
        /// <summary>
        /// Shared Site instance used to resolve each site's connection name and to check that a
        /// site exists before its table is loaded.
        /// </summary>
        private static Site _site = new Site();

        /// <summary>
        /// Zero means no transaction; any other value is handed to the connection pool so every
        /// statement of this instance joins that transaction.
        /// </summary>
        private int _transactionID = 0;

        public Permissions()
        {
        }
        public Permissions(int transactionID)
        {
            _transactionID = transactionID;
        }

        /// <summary>
        /// Fetches a connection per statement instead of holding one, bound to the transaction only
        /// when an ID was given to the constructor.
        /// </summary>
        private Connection GetConnection(int siteID)
        {
            if (_transactionID == 0)
            {
                return ConnectionPool.GetConnection(_site.GetConnectionName(siteID));
            }
            return ConnectionPool.GetConnection(_site.GetConnectionName(siteID), _transactionID);
        }

        private void Load(int siteID)
        {
            // The unlocked check lets an already cached site skip the lock; the second check
            // inside the lock stops two threads that both missed from querying twice and adding
            // the same key, which Dictionary.Add would reject.
            if (!_dataIndex.ContainsKey(siteID))
            {
                lock (_dataLock)
                {
                    if (!_dataIndex.ContainsKey(siteID) && _site.Exists(siteID))
                    {
                        Connection conn = GetConnection(siteID);
                        string strSql = SqlString.SelectTop(conn.Type, "Permissions" + siteID, "ChannelID,AccountID,Operation", null, null, false, 0, "AccountID");
                        try
                        {
                            DataTable dt = conn.SelectTop(strSql);

                            // The site entry is filled first and added after the rows are read, so
                            // another thread never sees it half filled. A site whose table is empty
                            // is still cached and is never queried again.
                            SortedList<int, SortedList<int, List<byte>>> channels = new SortedList<int, SortedList<int, List<byte>>>();
                            if (dt != null)
                            {
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    // Rows become the three-level tree; for example rows (5,7,1),
                                    // (5,7,2) and (5,9,1) give channel 5 holding account 7 with
                                    // [1,2] and account 9 with [1].
                                    int channelID = System.Convert.ToInt32(dt.Rows[i]["ChannelID"]);
                                    int accountID = System.Convert.ToInt32(dt.Rows[i]["AccountID"]);
                                    byte operation = System.Convert.ToByte(dt.Rows[i]["Operation"]);

                                    // A new channel gets its first account at once; an existing
                                    // channel only gets the account if it lacks it, so the Add on
                                    // the next step always finds a list.
                                    if (!channels.ContainsKey(channelID))
                                    {
                                        channels.Add(channelID, new SortedList<int, List<byte>>());
                                        channels[channelID].Add(accountID, new List<byte>());
                                    }
                                    else if (!channels[channelID].ContainsKey(accountID))
                                    {
                                        channels[channelID].Add(accountID, new List<byte>());
                                    }

                                    channels[channelID][accountID].Add(operation);
                                }
                                dt.Dispose();
                            }
                            _dataIndex.Add(siteID, channels);
                        }
                        catch (Exception exception)
                        {
                            // The failed read is treated as a missing table only when the name,
                            // compared in lower case, is absent from the table list; a null list
                            // counts as missing, while an empty array leaves isCreated false
                            // because the loop never runs, and the exception is rethrown.
                            bool isCreated = false;
                            string[] tables = conn.ShowTablesAndViews();
                            if (tables == null)
                            {
                                isCreated = true;
                            }
                            else
                            {
                                for (int i = 0; i < tables.Length; i++)
                                {
                                    if (tables[i].ToLower() == "permissions" + siteID)
                                    {
                                        break;
                                    }
                                    // Reaching the last name without the earlier break means no
                                    // table matched.
                                    if (i == tables.Length - 1)
                                    {
                                        isCreated = true;
                                    }
                                }
                            }

                            if (isCreated)
                            {
                                // Column types are chosen by database type; this branch uses
                                // integer and byte, and every branch makes the three columns
                                // together the primary key.
                                if (conn.Type == ConnectionType.Access || conn.Type == ConnectionType.SqlServer)
                                {
                                    StringBuilder strSqlBuilder = new StringBuilder();
                                    strSqlBuilder.Append("CREATE TABLE Permissions" + siteID + "(");
                                    strSqlBuilder.Append("ChannelID integer not null,");
                                    strSqlBuilder.Append("AccountID integer not null,");
                                    strSqlBuilder.Append("Operation byte not null,");
                                    strSqlBuilder.Append("PRIMARY KEY(ChannelID,AccountID,Operation)");
                                    strSqlBuilder.Append(")");
                                    conn.CreateTable(strSqlBuilder.ToString());
                                }
                                else if (conn.Type == ConnectionType.SqlServer)
                                {
                                    StringBuilder strSqlBuilder = new StringBuilder();
                                    strSqlBuilder.Append("CREATE TABLE Permissions" + siteID + "(");
                                    strSqlBuilder.Append("ChannelID int not null,");
                                    strSqlBuilder.Append("AccountID int not null,");
                                    strSqlBuilder.Append("Operation tinyint not null,");
                                    strSqlBuilder.Append("PRIMARY KEY(ChannelID,AccountID,Operation)");
                                    strSqlBuilder.Append(")");
                                    conn.CreateTable(strSqlBuilder.ToString());
                                }
                                else if (conn.Type == ConnectionType.MySql)
                                {
                                    StringBuilder strSqlBuilder = new StringBuilder();
                                    strSqlBuilder.Append("CREATE TABLE Permissions" + siteID + "(");
                                    strSqlBuilder.Append("ChannelID int(11) not null,");
                                    strSqlBuilder.Append("AccountID int(11) not null,");
                                    strSqlBuilder.Append("Operation tinyint(11) not null,");
                                    strSqlBuilder.Append("PRIMARY KEY(ChannelID,AccountID,Operation)");
                                    strSqlBuilder.Append(")");
                                    conn.CreateTable(strSqlBuilder.ToString());
                                }
                                else if (conn.Type == ConnectionType.Oracle)
                                {
                                    // Oracle needs numeric types and a named constraint for the
                                    // primary key.
                                    StringBuilder strSqlBuilder = new StringBuilder();
                                    strSqlBuilder.Append("CREATE TABLE Permissions" + siteID + "(");
                                    strSqlBuilder.Append("ChannelID number(10,0) not null,");
                                    strSqlBuilder.Append("AccountID number(10,0) not null,");
                                    strSqlBuilder.Append("Operation number(1,0) not null,");
                                    strSqlBuilder.Append("constraint pkKey PRIMARY KEY(ChannelID,AccountID,Operation)");
                                    strSqlBuilder.Append(")");
                                    conn.CreateTable(strSqlBuilder.ToString());
                                }
                                // The new table is cached as an empty site so the next call uses
                                // the cache instead of querying again.
                                _dataIndex.Add(siteID, new SortedList<int, SortedList<int, List<byte>>>());
                            }
                            else
                            {
                                // Failures not caused by a missing table reach the caller; the
                                // lock statement still releases the lock.
                                throw exception;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The insert runs before the cache is touched, so a failing insert leaves the index
        /// unchanged; the operation byte is written as an integer value.
        /// </summary>
        public void Add(int siteID, int channelID, int accountID, byte operation)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            string strSql = SqlString.Insert(conn.Type, "Permissions" + siteID,
                new string[] { "ChannelID", "AccountID", "Operation" },
                new string[] { 
                    FieldValue.Int(conn.Type, channelID),
                    FieldValue.Int(conn.Type, accountID),
                    FieldValue.Int(conn.Type, operation)
                }
            );
            conn.Insert(strSql);

            lock (_dataLock)
            {
                // Missing channel or account levels are created the same way Load builds them, so
                // the final Add always finds a list.
                if (!_dataIndex[siteID].ContainsKey(channelID))
                {
                    _dataIndex[siteID].Add(channelID, new SortedList<int, List<byte>>());
                    _dataIndex[siteID][channelID].Add(accountID, new List<byte>());
                }
                else if (!_dataIndex[siteID][channelID].ContainsKey(accountID))
                {
                    _dataIndex[siteID][channelID].Add(accountID, new List<byte>());
                }
                _dataIndex[siteID][channelID][accountID].Add(operation);
            }
        }

        /// <summary>
        /// Returns the number of rows the database deleted; the cache drops only the first matching
        /// byte, and an account whose list becomes empty keeps its entry, which Exists reads as
        /// false.
        /// </summary>
        public int Delete(int siteID, int channelID, int accountID, byte operation)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            string strSql = SqlString.Delete(conn.Type, "Permissions" + siteID,
                "ChannelID=" + FieldValue.Int(conn.Type, channelID) + " and AccountID=" + FieldValue.Int(conn.Type, accountID) + " and Operation=" + FieldValue.Int(conn.Type, operation));
            int rows = conn.Delete(strSql);

            lock (_dataLock)
            {
                if (_dataIndex[siteID].ContainsKey(channelID) && _dataIndex[siteID][channelID].ContainsKey(accountID))
                {
                    // List.Remove returns false and changes nothing when the byte is absent.
                    _dataIndex[siteID][channelID][accountID].Remove(operation);
                }
            }
            return rows;
        }

        /// <summary>
        /// Drops the whole table and forgets the site, so the next call for this site runs Load
        /// again from the start.
        /// </summary>
        public void DeleteBySiteID(int siteID)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            string strSql = SqlString.DropTable(conn.Type, "Permissions" + siteID);
            conn.DropTable(strSql);
            lock (_dataLock)
            {
                _dataIndex.Remove(siteID);
            }
        }
        /// <summary>
        /// Removing the channel key discards all of its accounts and operations in one step.
        /// </summary>
        public int DeleteByChannelID(int siteID, int channelID)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            string strSql = SqlString.Delete(conn.Type, "Permissions" + siteID, "ChannelID=" + FieldValue.Int(conn.Type, channelID));
            int rows = conn.Delete(strSql);
            lock (_dataLock)
            {
                if (_dataIndex[siteID].ContainsKey(channelID))
                {
                    _dataIndex[siteID].Remove(channelID);
                }
            }
            return rows;
        }
        /// <summary>
        /// An empty channelIDs array yields "ChannelID in(null)", which deletes no row.
        /// </summary>
        public int DeleteByChannelID(int siteID, int[] channelIDs)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            string strSql = SqlString.Delete(conn.Type, "Permissions" + siteID, "ChannelID in(" + FieldValue.Ints(conn.Type, channelIDs) + ")");
            int rows = conn.Delete(strSql);
            lock (_dataLock)
            {
                // IDs with no cached channel are skipped, so unknown IDs in the array are harmless
                // to the cache.
                for (int i = 0; i < channelIDs.Length; i++)
                {
                    if (_dataIndex[siteID].ContainsKey(channelIDs[i]))
                    {
                        _dataIndex[siteID].Remove(channelIDs[i]);
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Deletes the account's rows in every channel of the site.
        /// </summary>
        public int DeleteByAccountID(int siteID, int accountID)
        {
            Load(siteID);
            Connection conn = GetConnection(siteID);
            string strSql = SqlString.Delete(conn.Type, "Permissions" + siteID, "AccountID=" + FieldValue.Int(conn.Type, accountID));
            int rows = conn.Delete(strSql);

            lock (_dataLock)
            {
                // Channels are visited by position through Values; SortedList.Remove on an absent
                // account does nothing, and channels left without accounts stay cached.
                int count = _dataIndex[siteID].Count;
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        _dataIndex[siteID].Values[i].Remove(accountID);
                    }
                }
            }
            return rows;
        }
        /// <summary>
        /// The three lookups short-circuit, so a missing channel or account returns false without
        /// touching the deeper levels.
        /// </summary>
        public bool Exists(int siteID, int channelID, int accountID, byte operation)
        {
            Load(siteID);
            lock (_dataLock)
            {
                return _dataIndex[siteID].ContainsKey(channelID) && _dataIndex[siteID][channelID].ContainsKey(accountID) && _dataIndex[siteID][channelID][accountID].Contains(operation);
            }
        }

        /// <summary>
        /// Scans every cached channel of the site and returns true at the first one where the
        /// account holds the operation, so the cost grows with the channel count.
        /// </summary>
        public bool Exists(int siteID, int accountID, byte operation)
        {
            Load(siteID);
            lock (_dataLock)
            {
                int count = _dataIndex[siteID].Count;
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (_dataIndex[siteID].Values[i].ContainsKey(accountID) && _dataIndex[siteID].Values[i][accountID].Contains(operation))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns channel IDs in ascending order because SortedList keeps its keys sorted; with
        /// account 7 holding operation 1 in channels 3 and 5 the result is [3,5].
        /// </summary>
        public int[] GetChannelIDs(int siteID, int accountID, byte operation)
        {
            Load(siteID);
            lock (_dataLock)
            {
                int count = _dataIndex[siteID].Count;
                if (count > 0)
                {
                    List<int> channelIDList = new List<int>();
                    for (int i = 0; i < count; i++)
                    {
                        if (_dataIndex[siteID].Values[i].ContainsKey(accountID) && _dataIndex[siteID].Values[i][accountID].Contains(operation))
                        {
                            channelIDList.Add(_dataIndex[siteID].Keys[i]);
                        }
                    }
                    // Callers get null, not an empty array, both when the site has no channels and
                    // when none match.
                    if (channelIDList.Count > 0)
                    {
                        return channelIDList.ToArray();
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the cached account-to-operations list itself, not a copy, so callers read it
        /// after the lock is released and any change they make alters the index.
        /// </summary>
        public SortedList<int, List<byte>> GetOperations(int siteID, int channelID)
        {
            Load(siteID);
            lock (_dataLock)
            {
                if(_dataIndex[siteID].ContainsKey(channelID))
                {
                    return _dataIndex[siteID][channelID];
                }
                else
                {
                    // Null means no cached entries for the channel, either because it never had
                    // rows or because they were deleted through this class.
                    return null;
                }
            }
        }
    }
}
