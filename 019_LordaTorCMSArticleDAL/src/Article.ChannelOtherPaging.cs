/*
 * Reads pages of articles flagged IsOther from a site's own Article table. Rows are filtered by
 * channel (optionally with its child channels) and by the deleted, checked and passed flags, plus
 * the published flag in two overloads. The two search overloads add keyword and creation date
 * terms, and hand off to a plain overload when neither is given. Each method calls Load for the
 * site, builds one WHERE string, counts the matching rows, then runs a paged select that needs
 * that count. Before returning, every row's Url, WapUrl and ImageUrl is rewritten in place into
 * full addresses through _site and _server.
 */
using System;
using LordaTor.DBUtility;
using LordaTor;
using LordaTor.CMS;
using LordaTor.CMS.DAL;
using LordaTor.FileServer;
using LordaTor.FileServer.DAL;

namespace LordaTor.CMSArticle.DAL
{
	public partial class Article
	{
        #region SelectPaging
        /// <summary>
        /// Other search read list
        /// </summary>
        /// <param name="siteID"></param>
        /// <param name="channelID"></param>
        /// <param name="isReadChildChannel"></param>
        /// <param name="keyword"></param>
        /// <param name="minCreateDate"></param>
        /// <param name="maxCreateDate"></param>
        /// <param name="order"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageNo"></param>
        /// <returns></returns>
        public DataPaging GetOtherPaging(int siteID,int channelID,bool isReadChildChannel,bool isDeleted,bool isChecked,bool isPassed,string keyword,DateTime? minCreateDate,DateTime? maxCreateDate,string order,int pageSize,int pageNo)
        {
            // A null or empty keyword with both dates null adds no search terms. The call then
            // goes to the overload that takes the same channel and status filters, order and page
            // without search arguments.
            if(string.IsNullOrEmpty(keyword) && minCreateDate==null && maxCreateDate==null)
            {
                return GetOtherPaging(siteID,channelID,isReadChildChannel,isDeleted,isChecked,isPassed,order,pageSize,pageNo);
            }
            // Load is given the site before the connection is fetched and before any _channel,
            // _site or _server call below; on this path it runs only after the early return above.
            Load(siteID);
            //sort
            if(string.IsNullOrEmpty(order))
            {
                // By default, lower TopNumber comes first, then newest CreateDate, with ID
                // descending as the last key so rows with equal TopNumber and CreateDate still
                // have a fixed order.
                order="TopNumber asc,CreateDate desc,ID desc";
            }

            // The connection is chosen per site. Its Type goes to every FieldValue and SqlString
            // call, which format each value and statement for that connection.
            Connection connection=GetConnection(siteID);

            // The WHERE text starts with the channel term. With isReadChildChannel it is an IN
            // list of whatever _channel.GetChildIDs returns for this channel; otherwise it is a
            // single ChannelID equality. The fixed IsOther=true and the three status flags are
            // then ANDed on.
            string where=null;
            if(isReadChildChannel)
            {
                where="ChannelID in("+FieldValue.Ints(connection.Type,_channel.GetChildIDs(siteID,channelID))+")";
            }
            else
            {
                where="ChannelID="+FieldValue.Int(connection.Type,channelID);
            }

            where+=" and IsOther="+FieldValue.Bool(connection.Type,true);

            where+=" and IsDeleted="+FieldValue.Bool(connection.Type,isDeleted);
            where+=" and IsChecked="+FieldValue.Bool(connection.Type,isChecked);
            where+=" and IsPassed="+FieldValue.Bool(connection.Type,isPassed);
            //search
            if(!string.IsNullOrEmpty(keyword))
            {
                // A comma marks a list of terms, and each term is tried against Title, Author,
                // Tags and Content. Without a comma, the whole keyword is one term in the same
                // four-column group.
                if(keyword.IndexOf(',')>-1)
                {
                    // Empty entries are removed, so 'news,,sport' gives 'news' and 'sport', and a
                    // trailing comma adds nothing.
                    string[] keywords=keyword.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
                    // A keyword made only of commas, such as ',', leaves no entries. No search
                    // clause is added then, so only the status and date filters apply.
                    if(keywords!=null && keywords.Length>0)
                    {
                        where+=" and (";
                        // All terms for all four columns go inside one parenthesised OR group, so
                        // the group as a whole is ANDed with the status filters. Only the very
                        // first Title term lacks a leading 'or'. For 'a,b' the group reads Title
                        // like '%a%' or Title like '%b%' or Author like '%a%' or Author like
                        // '%b%', and so on through Content.
                        for(int i=0;i<keywords.Length;i++)
                        {
                            if(i==0)
                            {
                                where+="Title like "+FieldValue.String(connection.Type,"%"+FieldValue.Format(connection.Type,keywords[i])+"%");
                            }
                            else
                            {
                                where+=" or Title like "+FieldValue.String(connection.Type,"%"+FieldValue.Format(connection.Type,keywords[i])+"%");
                            }
                        }
                        for(int i=0;i<keywords.Length;i++)
                        {
                            where+=" or Author like "+FieldValue.String(connection.Type,"%"+FieldValue.Format(connection.Type,keywords[i])+"%");
                        }
                        for(int i=0;i<keywords.Length;i++)
                        {
                            where+=" or Tags like "+FieldValue.String(connection.Type,"%"+FieldValue.Format(connection.Type,keywords[i])+"%");
                        }
                        // For Content, < and > in each term become &lt; and &gt; before
                        // formatting, so the pattern matches the entity form of those characters.
                        // Title, Author and Tags use the term as typed.
                        for(int i=0;i<keywords.Length;i++)
                        {
                            where+=" or Content like "+FieldValue.String(connection.Type,"%"+FieldValue.Format(connection.Type,keywords[i].Replace("<","&lt;").Replace(">","&gt;"))+"%");
                        }
                        where+=")";
                    }
                }
                else
                {
                    where+=" and (Title like "+FieldValue.String(connection.Type,"%"+FieldValue.Format(connection.Type,keyword)+"%");
                    where+=" or Author like "+FieldValue.String(connection.Type,"%"+FieldValue.Format(connection.Type,keyword)+"%");
                    where+=" or Tags like "+FieldValue.String(connection.Type,"%"+FieldValue.Format(connection.Type,keyword)+"%");
                    where+=" or Content like "+FieldValue.String(connection.Type,"%"+FieldValue.Format(connection.Type,keyword.Replace("<","&lt;").Replace(">","&gt;"))+"%")+")";
                }
            }
            //createDate
            if(minCreateDate!=null && maxCreateDate!=null)
            {
                where+=" and CreateDate between "+FieldValue.DateTime(connection.Type,minCreateDate)+" and "+FieldValue.DateTime(connection.Type,maxCreateDate);
            }
            else if(minCreateDate!=null)
            {
                where+=" and CreateDate>="+FieldValue.DateTime(connection.Type,minCreateDate);
            }
            else if(maxCreateDate!=null)
            {
                where+=" and CreateDate<="+FieldValue.DateTime(connection.Type,maxCreateDate);
            }
            //total
            string sqlValue=SqlString.SelectValue(connection.Type,"Article"+siteID,"count(ID)",where,"","ID");
            // The count runs on the finished WHERE, date terms included. Both dates give an
            // inclusive between; one date gives only >= or <=. The total then feeds both the
            // paging SQL and SelectPaging, so page numbering follows the filtered rows.
            int total=connection.SelectInt(sqlValue);
            //sql
            string sql=SqlString.SelectPaging(connection.Type,"Article"+siteID,"ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName",where,order,false,pageSize,pageNo,total,"ID");
            //data paging
            DataPaging value=connection.SelectPaging(sql,total,pageNo,pageSize);
            // A null page comes back as null with no rewriting. Otherwise each row of the
            // DataTable is changed in place, so callers receive resolved addresses rather than
            // stored values.
            if(value!=null)
            {
                // These scratch variables are declared once and reused for every row.
                string imageUrl=null;
                string[] tempImageUrls=null;
                string[] imageUrls=null;
                string[] urls=null;
                DateTime? updateDate=null;
                for(int i=0;i<value.Value.Rows.Count;i++)
                {
                    // An empty Url means the address is built from CreateDate and ID: the site
                    // base URL, then Year/Month-Day/3_, then Hour, Minute and Second run together,
                    // then _ID.shtml. WapUrl gets the same path on the WAP base and is overwritten
                    // whatever it held. Parts are not zero padded: month 3, day 7, hour 9, minute
                    // 5, second 2 and ID 42 give '/3-7/3_952_42.shtml' after the year.
                    if(string.IsNullOrEmpty(value.Value.Rows[i]["Url"].ToString()))
                    {
                        // Convert.ToDateTime throws on a DBNull CreateDate, so a row with an empty
                        // Url needs a creation date.
                        updateDate=Convert.ToDateTime(value.Value.Rows[i]["CreateDate"]);
                        value.Value.Rows[i]["Url"]=_site.GetUrl(siteID)+updateDate.Value.Year+"/"+updateDate.Value.Month+"-"+updateDate.Value.Day+"/3_"+updateDate.Value.Hour+updateDate.Value.Minute+updateDate.Value.Second+"_"+value.Value.Rows[i]["ID"].ToString()+".shtml";
                        value.Value.Rows[i]["WapUrl"]=_site.GetWapUrl(siteID)+updateDate.Value.Year+"/"+updateDate.Value.Month+"-"+updateDate.Value.Day+"/3_"+updateDate.Value.Hour+updateDate.Value.Minute+updateDate.Value.Second+"_"+value.Value.Rows[i]["ID"].ToString()+".shtml";
                    }
                    else
                    {
                        // A stored Url like '{$site5}/a/b.shtml' splits on '{$site' and '}' into
                        // '5' and '/a/b.shtml', and becomes _site.GetUrl(5) + '/a/b.shtml'.
                        // Anything that does not split into exactly two parts, such as a plain
                        // path with no placeholder, is left as stored.
                        urls=value.Value.Rows[i]["Url"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
                        if(urls.Length==2)
                        {
                            // The site ID inside the placeholder may differ from siteID, so a row
                            // can point into another site's base URL. A non-numeric ID makes
                            // int.Parse throw.
                            value.Value.Rows[i]["Url"]=_site.GetUrl(int.Parse(urls[0]))+urls[1];
                        }

                        // WapUrl is resolved the same way through GetWapUrl, independently of Url,
                        // so one can be a placeholder while the other stays plain.
                        urls=value.Value.Rows[i]["WapUrl"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
                        if(urls.Length==2)
                        {
                            value.Value.Rows[i]["WapUrl"]=_site.GetWapUrl(int.Parse(urls[0]))+urls[1];
                        }
                    }

                    imageUrl=value.Value.Rows[i]["ImageUrl"].ToString();
                    // An empty ImageUrl stays empty, and the _server lookup is skipped.
                    if(!string.IsNullOrEmpty(imageUrl))
                    {
                        // A stored ImageUrl like '{$file3-7}/img/x.jpg' splits into '3-7' and
                        // '/img/x.jpg'. The first part splits on '-' into 3 and 7, giving
                        // _server.GetUrl(3, 7) + '/img/x.jpg'. There is no part-count check, so a
                        // non-empty value of another shape throws, either out of range on the
                        // arrays or from int.Parse.
                        imageUrls=imageUrl.Split(new string[]{"{$file","}"},StringSplitOptions.RemoveEmptyEntries);
                        tempImageUrls=imageUrls[0].Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
                        value.Value.Rows[i]["ImageUrl"]=_server.GetUrl(int.Parse(tempImageUrls[0]),int.Parse(tempImageUrls[1]))+imageUrls[1];
                    }
                }
            }
            //return
            return value;
        }
        /// <summary>
        /// Other published list
        /// </summary>
        /// <param name="siteID"></param>
        /// <param name="channelID"></param>
        /// <param name="isReadChildChannel"></param>
        /// <param name="isDeleted"></param>
        /// <param name="isChecked"></param>
        /// <param name="isPassed"></param>
        /// <param name="isPublished"></param>
        /// <param name="order"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageNo"></param>
        /// <returns></returns>
        public DataPaging GetOtherPaging(int siteID,int channelID,bool isReadChildChannel,bool isDeleted,bool isChecked,bool isPassed,bool isPublished,string order,int pageSize,int pageNo)
        {
            // This is the published listing without search: the same channel, IsOther and status
            // terms as above plus an IsPublished equality. The search overload below calls it when
            // it gets no keyword and no dates.
            Load(siteID);
            //sort
            if(string.IsNullOrEmpty(order))
            {
                order="TopNumber asc,CreateDate desc,ID desc";
            }

            Connection connection=GetConnection(siteID);

            string where=null;
            if(isReadChildChannel)
            {
                where="ChannelID in("+FieldValue.Ints(connection.Type,_channel.GetChildIDs(siteID,channelID))+")";
            }
            else
            {
                where="ChannelID="+FieldValue.Int(connection.Type,channelID);
            }

            where+=" and IsOther="+FieldValue.Bool(connection.Type,true);

            where+=" and IsDeleted="+FieldValue.Bool(connection.Type,isDeleted);
            where+=" and IsChecked="+FieldValue.Bool(connection.Type,isChecked);
            where+=" and IsPassed="+FieldValue.Bool(connection.Type,isPassed);
            where+=" and IsPublished="+FieldValue.Bool(connection.Type,isPublished);
            //total
            string sqlValue=SqlString.SelectValue(connection.Type,"Article"+siteID,"count(ID)",where,"","ID");
            // The count and the page use the identical WHERE, so the total matches the rows
            // SelectPaging can return.
            int total=connection.SelectInt(sqlValue);
            //sql
            string sql=SqlString.SelectPaging(connection.Type,"Article"+siteID,"ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName",where,order,false,pageSize,pageNo,total,"ID");
            //data paging
            DataPaging value=connection.SelectPaging(sql,total,pageNo,pageSize);
            if(value!=null)
            {
                string imageUrl=null;
                string[] tempImageUrls=null;
                string[] imageUrls=null;
                string[] urls=null;
                DateTime? updateDate=null;
                // Rows are rewritten exactly as in the search listing. An empty Url is built from
                // CreateDate and ID, '{$siteN}' placeholders are resolved per site, and
                // '{$fileA-B}' image paths are resolved through _server.
                for(int i=0;i<value.Value.Rows.Count;i++)
                {
                    if(string.IsNullOrEmpty(value.Value.Rows[i]["Url"].ToString()))
                    {
                        updateDate=Convert.ToDateTime(value.Value.Rows[i]["CreateDate"]);
                        value.Value.Rows[i]["Url"]=_site.GetUrl(siteID)+updateDate.Value.Year+"/"+updateDate.Value.Month+"-"+updateDate.Value.Day+"/3_"+updateDate.Value.Hour+updateDate.Value.Minute+updateDate.Value.Second+"_"+value.Value.Rows[i]["ID"].ToString()+".shtml";
                        value.Value.Rows[i]["WapUrl"]=_site.GetWapUrl(siteID)+updateDate.Value.Year+"/"+updateDate.Value.Month+"-"+updateDate.Value.Day+"/3_"+updateDate.Value.Hour+updateDate.Value.Minute+updateDate.Value.Second+"_"+value.Value.Rows[i]["ID"].ToString()+".shtml";
                    }
                    else
                    {
                        urls=value.Value.Rows[i]["Url"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
                        if(urls.Length==2)
                        {
                            value.Value.Rows[i]["Url"]=_site.GetUrl(int.Parse(urls[0]))+urls[1];
                        }

                        urls=value.Value.Rows[i]["WapUrl"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
                        if(urls.Length==2)
                        {
                            value.Value.Rows[i]["WapUrl"]=_site.GetWapUrl(int.Parse(urls[0]))+urls[1];
                        }
                    }

                    imageUrl=value.Value.Rows[i]["ImageUrl"].ToString();
                    if(!string.IsNullOrEmpty(imageUrl))
                    {
                        imageUrls=imageUrl.Split(new string[]{"{$file","}"},StringSplitOptions.RemoveEmptyEntries);
                        tempImageUrls=imageUrls[0].Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
                        value.Value.Rows[i]["ImageUrl"]=_server.GetUrl(int.Parse(tempImageUrls[0]),int.Parse(tempImageUrls[1]))+imageUrls[1];
                    }
                }
            }
            //return
            return value;
        }
        /// <summary>
        /// Other search published list
        /// </summary>
        /// <param name="siteID"></param>
        /// <param name="channelID"></param>
        /// <param name="isReadChildChannel"></param>
        /// <param name="keyword"></param>
        /// <param name="minCreateDate"></param>
        /// <param name="maxCreateDate"></param>
        /// <param name="order"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageNo"></param>
        /// <returns></returns>
        public DataPaging GetOtherPaging(int siteID,int channelID,bool isReadChildChannel,bool isDeleted,bool isChecked,bool isPassed,bool isPublished,string keyword,DateTime? minCreateDate,DateTime? maxCreateDate,string order,int pageSize,int pageNo)
        {
            // A null or empty keyword with both dates null reduces the request to the plain
            // published listing above, called with the same flags, order and page.
            if(string.IsNullOrEmpty(keyword) && minCreateDate==null && maxCreateDate==null)
            {
                return GetOtherPaging(siteID,channelID,isReadChildChannel,isDeleted,isChecked,isPassed,isPublished,order,pageSize,pageNo);
            }
            // Load and the default order are applied only past the early return, since the
            // delegated overload does both itself.
            Load(siteID);
            //sort
            if(string.IsNullOrEmpty(order))
            {
                order="TopNumber asc,CreateDate desc,ID desc";
            }

            Connection connection=GetConnection(siteID);

            string where=null;
            if(isReadChildChannel)
            {
                where="ChannelID in("+FieldValue.Ints(connection.Type,_channel.GetChildIDs(siteID,channelID))+")";
            }
            else
            {
                where="ChannelID="+FieldValue.Int(connection.Type,channelID);
            }

            where+=" and IsOther="+FieldValue.Bool(connection.Type,true);

            where+=" and IsDeleted="+FieldValue.Bool(connection.Type,isDeleted);
            where+=" and IsChecked="+FieldValue.Bool(connection.Type,isChecked);
            where+=" and IsPassed="+FieldValue.Bool(connection.Type,isPassed);
            where+=" and IsPublished="+FieldValue.Bool(connection.Type,isPublished);
            //search
            if(!string.IsNullOrEmpty(keyword))
            {
                // Keyword handling matches the unpublished search. A comma list becomes one OR
                // group across Title, Author, Tags and Content, a single keyword becomes a
                // four-term OR group, and Content terms get < and > entity-encoded.
                if(keyword.IndexOf(',')>-1)
                {
                    string[] keywords=keyword.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
                    // Input of only commas leaves no terms and no keyword clause, so a date range
                    // alone then limits the rows.
                    if(keywords!=null && keywords.Length>0)
                    {
                        where+=" and (";
                        for(int i=0;i<keywords.Length;i++)
                        {
                            if(i==0)
                            {
                                where+="Title like "+FieldValue.String(connection.Type,"%"+FieldValue.Format(connection.Type,keywords[i])+"%");
                            }
                            else
                            {
                                where+=" or Title like "+FieldValue.String(connection.Type,"%"+FieldValue.Format(connection.Type,keywords[i])+"%");
                            }
                        }
                        for(int i=0;i<keywords.Length;i++)
                        {
                            where+=" or Author like "+FieldValue.String(connection.Type,"%"+FieldValue.Format(connection.Type,keywords[i])+"%");
                        }
                        for(int i=0;i<keywords.Length;i++)
                        {
                            where+=" or Tags like "+FieldValue.String(connection.Type,"%"+FieldValue.Format(connection.Type,keywords[i])+"%");
                        }
                        for(int i=0;i<keywords.Length;i++)
                        {
                            where+=" or Content like "+FieldValue.String(connection.Type,"%"+FieldValue.Format(connection.Type,keywords[i].Replace("<","&lt;").Replace(">","&gt;"))+"%");
                        }
                        where+=")";
                    }
                }
                else
                {
                    where+=" and (Title like "+FieldValue.String(connection.Type,"%"+FieldValue.Format(connection.Type,keyword)+"%");
                    where+=" or Author like "+FieldValue.String(connection.Type,"%"+FieldValue.Format(connection.Type,keyword)+"%");
                    where+=" or Tags like "+FieldValue.String(connection.Type,"%"+FieldValue.Format(connection.Type,keyword)+"%");
                    where+=" or Content like "+FieldValue.String(connection.Type,"%"+FieldValue.Format(connection.Type,keyword.Replace("<","&lt;").Replace(">","&gt;"))+"%")+")";
                }
            }
            //createDate
            if(minCreateDate!=null && maxCreateDate!=null)
            {
                where+=" and CreateDate between "+FieldValue.DateTime(connection.Type,minCreateDate)+" and "+FieldValue.DateTime(connection.Type,maxCreateDate);
            }
            else if(minCreateDate!=null)
            {
                where+=" and CreateDate>="+FieldValue.DateTime(connection.Type,minCreateDate);
            }
            else if(maxCreateDate!=null)
            {
                where+=" and CreateDate<="+FieldValue.DateTime(connection.Type,maxCreateDate);
            }
            //total
            string sqlValue=SqlString.SelectValue(connection.Type,"Article"+siteID,"count(ID)",where,"","ID");
            // Keyword and date terms are already in the WHERE here. For example, a keyword plus a
            // minimum date limits both the count and the page.
            int total=connection.SelectInt(sqlValue);
            //sql
            string sql=SqlString.SelectPaging(connection.Type,"Article"+siteID,"ID,ChannelID,Title,TitleStyle,IsOther,IsMedia,IsOther,Url,WapUrl,CreateDate,UpdateDate,Source,Author,Summary,ImageUrl,Tags,TopNumber,IsDeleted,IsChecked,IsPassed,IsPublished,NoPassedReason,CreateAccountID,CreateAccountName,UpdateAccountID,UpdateAccountName",where,order,false,pageSize,pageNo,total,"ID");
            //data paging
            DataPaging value=connection.SelectPaging(sql,total,pageNo,pageSize);
            if(value!=null)
            {
                string imageUrl=null;
                string[] tempImageUrls=null;
                string[] imageUrls=null;
                string[] urls=null;
                DateTime? updateDate=null;
                for(int i=0;i<value.Value.Rows.Count;i++)
                {
                    // Rows are rewritten as in the two listings above; a DBNull CreateDate on a
                    // row with an empty Url makes Convert.ToDateTime throw.
                    if(string.IsNullOrEmpty(value.Value.Rows[i]["Url"].ToString()))
                    {
                        updateDate=Convert.ToDateTime(value.Value.Rows[i]["CreateDate"]);
                        value.Value.Rows[i]["Url"]=_site.GetUrl(siteID)+updateDate.Value.Year+"/"+updateDate.Value.Month+"-"+updateDate.Value.Day+"/3_"+updateDate.Value.Hour+updateDate.Value.Minute+updateDate.Value.Second+"_"+value.Value.Rows[i]["ID"].ToString()+".shtml";
                        value.Value.Rows[i]["WapUrl"]=_site.GetWapUrl(siteID)+updateDate.Value.Year+"/"+updateDate.Value.Month+"-"+updateDate.Value.Day+"/3_"+updateDate.Value.Hour+updateDate.Value.Minute+updateDate.Value.Second+"_"+value.Value.Rows[i]["ID"].ToString()+".shtml";
                    }
                    else
                    {
                        urls=value.Value.Rows[i]["Url"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
                        if(urls.Length==2)
                        {
                            value.Value.Rows[i]["Url"]=_site.GetUrl(int.Parse(urls[0]))+urls[1];
                        }

                        urls=value.Value.Rows[i]["WapUrl"].ToString().Split(new string[]{"{$site","}"},StringSplitOptions.RemoveEmptyEntries);
                        if(urls.Length==2)
                        {
                            value.Value.Rows[i]["WapUrl"]=_site.GetWapUrl(int.Parse(urls[0]))+urls[1];
                        }
                    }

                    imageUrl=value.Value.Rows[i]["ImageUrl"].ToString();
                    if(!string.IsNullOrEmpty(imageUrl))
                    {
                        imageUrls=imageUrl.Split(new string[]{"{$file","}"},StringSplitOptions.RemoveEmptyEntries);
                        tempImageUrls=imageUrls[0].Split(new char[]{'-'},StringSplitOptions.RemoveEmptyEntries);
                        value.Value.Rows[i]["ImageUrl"]=_server.GetUrl(int.Parse(tempImageUrls[0]),int.Parse(tempImageUrls[1]))+imageUrls[1];
                    }
                }
            }
            //return
            return value;
        }
        #endregion
	}
}
