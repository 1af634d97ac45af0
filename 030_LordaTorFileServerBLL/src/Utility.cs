/*
 * Handles server lookups and file uploads for a site's storage servers, using DAL server records
 * and the VirtualIO file layer. The list-preparation method turns one server record into a root
 * URL, FTP settings and a root path through ref parameters, and makes sure the default folder
 * exists. Each upload overload ends in the eleven-argument UploadFile. The shorter ones pick a
 * folder (from the server's save format, or a dated temp folder) and read defaults from
 * application.config. The core one checks extension and size, names the file, resizes or
 * watermarks images, writes through VirtualIO and returns a {$file...} token, which the
 * seven-argument overload turns into a URL.
 */
using System.Xml;
using LordaTor.FileServer.Enum;

namespace LordaTor.FileServer.BLL
{
    public class Utility
    {
        /// <summary>
        /// Each lookup creates a new DAL.Server and passes its arguments straight through, so these
        /// wrappers keep no state between calls.
        /// </summary>
        public static bool Exists(int siteID)
        {
            DAL.Server serverDal=new DAL.Server();

            return serverDal.Exists(siteID);
        }

        public static System.Data.DataRow GetServer(int siteID,int id)
        {
            DAL.Server serverDal=new DAL.Server();

            return serverDal.GetRow(siteID,id);
        }

        public static System.Data.DataTable GetServerTop(int siteID,int top)
        {
            DAL.Server serverDal=new DAL.Server();

            return serverDal.GetTop(siteID,top);
        }

        public static System.Data.DataTable GetServerTop(int siteID,int type,int top)
        {
            DAL.Server serverDal=new DAL.Server();

            return serverDal.GetTop(siteID,type,top);
        }

        public static System.Data.DataTable GetEditorServerTop(int accountID,int siteID)
        {
            DAL.Server serverDal=new DAL.Server();

            return serverDal.GetEditorTop(accountID,siteID);
        }

        /// <summary>
        /// Builds the dated subfolder for a save format from the current local time. Numbers are
        /// not zero-padded, so format 3 in month 3 gives 'YYYY/3/'. Format 1 gives an empty path,
        /// and any value outside 1 to 7 falls to the year-month-day form joined by dashes.
        /// </summary>
        private static string GetUploadPath(int siteID,int serverSaveFormat)
        {
            if(serverSaveFormat==1)
            {
                return "";
            }
            if(serverSaveFormat==2)
            {
                return System.DateTime.Now.Year + "/";
            }
            if(serverSaveFormat==3)
            {
                return System.DateTime.Now.Year + "/" + System.DateTime.Now.Month + "/";
            }
            if(serverSaveFormat==4)
            {
                return System.DateTime.Now.Year + "-" + System.DateTime.Now.Month + "/";
            }
            if(serverSaveFormat==5)
            {
                return System.DateTime.Now.Year + "/" + System.DateTime.Now.Month + "/" + System.DateTime.Now.Day + "/";
            }
            if(serverSaveFormat==6)
            {
                return System.DateTime.Now.Year + "/" + System.DateTime.Now.Month + "-" + System.DateTime.Now.Day + "/";
            }
            if(serverSaveFormat==7)
            {
                return System.DateTime.Now.Year + "-" + System.DateTime.Now.Month + "/" + System.DateTime.Now.Day + "/";
            }
            return System.DateTime.Now.Year + "-" + System.DateTime.Now.Month + "-" + System.DateTime.Now.Day + "/";
        }

        /// <summary>
        /// Fills the ref arguments with what a file listing needs for serverID. A server mode other
        /// than the three handled here leaves the URL, FTP and root path arguments as the caller
        /// passed them.
        /// </summary>
        public static void BeforeListFile(ref string rootUrl,ref string ftpHost,ref string ftpUserName,ref string ftpPassword,ref string ftpRootPath,ref string rootPath,ref string path,string physicalApplicationPath,int siteID,int serverID)
        {
            DAL.Server serverDal=new DAL.Server();
            DAL.Model.Server server=serverDal.GetModel(siteID,serverID);
            
            // In FTP mode the URL comes from the DAL and the connection settings from the record,
            // and rootPath is cleared so only ftpRootPath carries the location.
            if(server.Mode==(byte)ServerMode.Ftp)
            {
                rootUrl=serverDal.GetUrl(siteID,serverID);
                ftpHost=server.FtpHost;
                ftpUserName=server.FtpUserName;
                ftpPassword=server.FtpPassword;
                ftpRootPath=server.RootPath;
                rootPath="";
            }
            else if(server.Mode==(byte)ServerMode.RelativeSiteRoot)
            {
                // A relative-site-root server is placed under server 1 of the same site. Its URL
                // is server 1's URL with this server's RootPath appended, so URL U and RootPath
                // 'img/' give 'Uimg/'.
                DAL.Model.Server defaultStorageServer=serverDal.GetModel(siteID,1);

                rootPath=server.RootPath;
                rootUrl=serverDal.GetUrl(siteID,1)+rootPath;
                // If server 1 is FTP, its connection settings are borrowed and rootPath stays
                // relative. Otherwise rootPath becomes ':' plus server 1's root plus this root,
                // e.g. 'd/' and 'img/' give ':d/img/'.
                if(defaultStorageServer.Mode==(byte)ServerMode.Ftp)
                {
                    ftpHost=defaultStorageServer.FtpHost;
                    ftpUserName=defaultStorageServer.FtpUserName;
                    ftpPassword=defaultStorageServer.FtpPassword;
                    ftpRootPath=defaultStorageServer.RootPath;
                }
                else
                {
                    rootPath=":"+defaultStorageServer.RootPath+rootPath;
                }
            }
            else if(server.Mode==(byte)ServerMode.RelativeApplication)
            {
                // A relative-application server uses its own URL and a ':'-prefixed root path, and
                // no FTP arguments are set.
                rootUrl=server.Url;
                rootPath=":"+server.RootPath;
            }

            // A default path is chosen and created only when the caller gives none. A supplied
            // path is left unchanged and is not checked on disk.
            if(path==null)
            {
                // Url and WapUrl server types list from the root. Every other type gets the dated
                // folder from the server's save format.
                if(server.Type==(byte)DAL.SiteTypes.Url || server.Type==(byte)DAL.SiteTypes.WapUrl)
                {
                    path="";
                }
                else
                {
                    path=GetUploadPath(siteID,server.SaveFormat);
                }

                // Creates the default folder if it is absent, so the path handed back names an
                // existing directory on this server.
                VirtualIO virtualIO=new VirtualIO(physicalApplicationPath,siteID,serverID);
                
                if(!virtualIO.ExistsDirectory(path))
                {
                    virtualIO.CreateDirectory(path);
                }
            }
        }

        /// <summary>
        /// Core upload, which validates, names, stores and returns 'token + path + name'. path must
        /// be empty or end with '/', because it is joined directly to the file name and to 'icon/'.
        /// </summary>
        public static string UploadFile(string physicalApplicationPath,int siteID,int serverID,string path,string fileName,bool isKeepOriginalName,bool enableRewrite,System.IO.Stream stream,int maxImageWidth,int maxImageHeight,int watermarkMode)
        {
            // The extension is taken from the last dot and lowercased, so 'Photo.JPG' gives '.jpg'
            // and a name with no dot gives ''.
            string extName=fileName.LastIndexOf('.')>-1?fileName.Substring(fileName.LastIndexOf('.')).ToLower():"";
            string disableExtNameList=",ade,adp,app,asa,asp,ashx,asmx,aspx,bas,bat,cdx,cer,cgi,cmd,com,cpl,crt,dll,exe,fxp,hlp,hta,htr,ins,isp,jse,jsp,lnk,mda,mdb,mde,mdt,mdw,mdz,msc,msi,msp,mst,ops,pcd,pif,prf,prg,reg,scf,scr,sct,shb,shs,sys,url,vb,vbe,vbs,wsc,wsf,wsh,";
            // The extension without its dot is wrapped in commas before the lookup. So 'asp'
            // matches only the whole entry ',asp,' and not the start of ',aspx,'. An empty
            // extension becomes ',,', which the list does not contain.
            if(LordaTor.Text.Contains(disableExtNameList,","+extName.TrimStart('.')+","))
            {
                throw new System.Exception("上传失败,"+extName+" 是禁止上传的文件类型");
            }
                        
            // Limits come from the first upload element of application.config and are in
            // kilobytes, so a maximagefilesize of 200 allows 204800 bytes. The stream must support
            // Length. A missing attribute or a non-numeric value throws before anything is
            // written.
            if(extName==".gif" || extName==".jpg" || extName==".jpeg" || extName==".bmp" || extName==".png" || extName==".ico")
            {
                XmlDocument siteApplicationConfigDoc=LordaTor.IOUtility.ConfigFile.Read(physicalApplicationPath+"application.config");
                double imageFileSizeMax=double.Parse(siteApplicationConfigDoc.GetElementsByTagName("upload").Item(0).Attributes["maximagefilesize"].Value);

                if(stream.Length>imageFileSizeMax*1024)
                {
                    throw new System.Exception("上传失败,上传的图片文件不能大于"+imageFileSizeMax+"K");
                }
            }
            else if(extName==".swf" || extName==".flv" || extName==".asf" || extName==".wmv" || extName==".mpeg" || extName==".wma" || extName==".mp3")
            {
                XmlDocument siteApplicationConfigDoc=LordaTor.IOUtility.ConfigFile.Read(physicalApplicationPath+"application.config");
                double mediaFileSizeMax=double.Parse(siteApplicationConfigDoc.GetElementsByTagName("upload").Item(0).Attributes["maxmediafilesize"].Value);

                if(stream.Length>mediaFileSizeMax*1024)
                {
                    throw new System.Exception("上传失败,上传的音频/视频文件不能大于"+mediaFileSizeMax+"K");
                }
            }
            else
            {
                XmlDocument siteApplicationConfigDoc=LordaTor.IOUtility.ConfigFile.Read(physicalApplicationPath+"application.config");
                double otherFileSizeMax=double.Parse(siteApplicationConfigDoc.GetElementsByTagName("upload").Item(0).Attributes["maxotherfilesize"].Value);

                if(stream.Length>otherFileSizeMax*1024)
                {
                    throw new System.Exception("上传失败,上传的文件不能大于"+otherFileSizeMax+"K");
                }
            }

            // The target folder is checked here as well, because this overload can be called
            // directly with any path.
            VirtualIO virtualIO=new VirtualIO(physicalApplicationPath,siteID,serverID);

            if(!virtualIO.ExistsDirectory(path))
            {
                virtualIO.CreateDirectory(path);
            }

            // When the original name is kept and rewriting is disabled, an existing file of that
            // name stops the upload. With rewriting enabled, the write goes to that same name.
            if(isKeepOriginalName)
            {
                if(!enableRewrite)
                {
                    if(virtualIO.ExistsFile(path+fileName))
                    {
                        throw new System.Exception("文件 "+fileName+" 已存在");
                    }
                }
            }
            else
            {
                // Otherwise the new name is year, month, day, hour, minute, second and millisecond
                // parts, then '_', then Random.Next(1,int.MaxValue), then the original extension.
                // The extension keeps its original case because it is cut from fileName, not from
                // extName.
                LordaTor.DateTime t=LordaTor.DateTime.GetNow();

                fileName=t.GetYear(4)+t.GetMonth(2)+t.GetDay(2)+t.GetHour(2)+t.GetMinute(2)+t.GetSecond(2)+t.GetMillisecond(3)+"_"+Random.Next(1,int.MaxValue)+fileName.Substring(fileName.Length-extName.Length);
            }
            
            //保存图片
            if(extName==".gif" || extName==".jpg" || extName==".jpeg" || extName==".bmp" || extName==".png" || extName==".ico")
            {
                //创建图标
                if(!virtualIO.ExistsDirectory(path+"icon/"))
                {
                    // icon/ is created for every image upload, even when serverID 1 or 2 below
                    // skips writing the icon.
                    virtualIO.CreateDirectory(path+"icon/");
                }

                // The images and the buffer are declared before the try so the finally block can
                // dispose whichever ones exist when a later step throws.
                System.Drawing.Image imageOriginal=null;
                System.Drawing.Image imageIcon=null;
                System.Drawing.Image imageThumbnail=null;
                System.Drawing.Image imageWatermark=null;
                System.IO.MemoryStream fileStream=null;

                try
                {
                    fileStream=new System.IO.MemoryStream();
                    imageOriginal=System.Drawing.Image.FromStream(stream);

                    // Servers 1 and 2 get no icon. On any other server, DownSize makes a copy
                    // limited to 100 by 100, which is encoded in the format matching the extension
                    // and stored under icon/ with the same file name.
                    if(serverID!=1 && serverID!=2)
                    {
                        imageIcon=LordaTor.DrawingUtility.Image.DownSize(imageOriginal,100,100);
                        if(extName==".gif")
                        {
                            LordaTor.DrawingUtility.Image.Save(imageIcon,fileStream,System.Drawing.Imaging.ImageFormat.Gif);
                        }
                        else if(extName==".jpg" || extName==".jpeg")
                        {
                            LordaTor.DrawingUtility.Image.Save(imageIcon,fileStream,System.Drawing.Imaging.ImageFormat.Jpeg);
                        }
                        else if(extName==".bmp")
                        {
                            LordaTor.DrawingUtility.Image.Save(imageIcon,fileStream,System.Drawing.Imaging.ImageFormat.Bmp);
                        }
                        else if(extName==".png")
                        {
                            LordaTor.DrawingUtility.Image.Save(imageIcon,fileStream,System.Drawing.Imaging.ImageFormat.Png);
                        }
                        else if(extName==".ico")
                        {
                            LordaTor.DrawingUtility.Image.Save(imageIcon,fileStream,System.Drawing.Imaging.ImageFormat.Icon);
                        }
                        virtualIO.Write(path+"icon/"+fileName,false,fileStream);
                    }
                
                    // With no positive size limit in either direction and watermark mode 1, the
                    // uploaded stream is written as it is. Any other combination re-encodes the
                    // image.
                    if(maxImageWidth<=0 && maxImageHeight<=0 && watermarkMode==1)
                    {
                        virtualIO.Write(path+fileName,false,stream);
                    }
                    else
                    {
                        //创建缩略图
                        imageWatermark=LordaTor.DrawingUtility.Image.DownSize(imageOriginal,maxImageWidth,maxImageHeight);
                    
                        // For modes other than 1, the resized image is kept in imageThumbnail.
                        // Modes 2 to 6 then replace imageWatermark with a copy stamped with
                        // app_data\watermark.gif at the matching position, so both images are
                        // disposed in finally. Mode 1 saves the resized image without a mark.
                        if(watermarkMode!=1)
                        {
                            imageThumbnail=imageWatermark;
                            if(watermarkMode==2)
                            {
                                imageWatermark=LordaTor.DrawingUtility.Image.AddWatermarkImage(imageThumbnail,physicalApplicationPath+"app_data\\watermark.gif",LordaTor.DrawingUtility.WatermarkPosition.TopLeft);
                            }
                            else if(watermarkMode==3)
                            {
                                imageWatermark=LordaTor.DrawingUtility.Image.AddWatermarkImage(imageThumbnail,physicalApplicationPath+"app_data\\watermark.gif",LordaTor.DrawingUtility.WatermarkPosition.TopRight);
                            }
                            else if(watermarkMode==4)
                            {
                                imageWatermark=LordaTor.DrawingUtility.Image.AddWatermarkImage(imageThumbnail,physicalApplicationPath+"app_data\\watermark.gif",LordaTor.DrawingUtility.WatermarkPosition.Center);
                            }
                            else if(watermarkMode==5)
                            {
                                imageWatermark=LordaTor.DrawingUtility.Image.AddWatermarkImage(imageThumbnail,physicalApplicationPath+"app_data\\watermark.gif",LordaTor.DrawingUtility.WatermarkPosition.BottomLeft);
                            }
                            else if(watermarkMode==6)
                            {
                                imageWatermark=LordaTor.DrawingUtility.Image.AddWatermarkImage(imageThumbnail,physicalApplicationPath+"app_data\\watermark.gif",LordaTor.DrawingUtility.WatermarkPosition.BottomRight);
                            }
                        }

                        // The buffer is replaced because it may still hold the icon bytes, and
                        // reusing it would put those bytes in front of the main image.
                        fileStream.Close();
                        fileStream=new System.IO.MemoryStream();
                        if(extName==".gif")
                        {
                            LordaTor.DrawingUtility.Image.Save(imageWatermark,fileStream,System.Drawing.Imaging.ImageFormat.Gif);
                        }
                        else if(extName==".jpg" || extName==".jpeg")
                        {
                            LordaTor.DrawingUtility.Image.Save(imageWatermark,fileStream,System.Drawing.Imaging.ImageFormat.Jpeg);
                        }
                        else if(extName==".bmp")
                        {
                            LordaTor.DrawingUtility.Image.Save(imageWatermark,fileStream,System.Drawing.Imaging.ImageFormat.Bmp);
                        }
                        else if(extName==".png")
                        {
                            LordaTor.DrawingUtility.Image.Save(imageWatermark,fileStream,System.Drawing.Imaging.ImageFormat.Png);
                        }
                        else if(extName==".ico")
                        {
                            LordaTor.DrawingUtility.Image.Save(imageWatermark,fileStream,System.Drawing.Imaging.ImageFormat.Icon);
                        }

                        virtualIO.Write(path+fileName,false,fileStream);
                    }
                }
                finally
                {
                    if(fileStream!=null)
                    {
                        fileStream.Close();
                    }
                    if(imageOriginal!=null)
                    {
                        imageOriginal.Dispose();
                    }
                    if(imageIcon!=null)
                    {
                        imageIcon.Dispose();
                    }
                    if(imageThumbnail!=null)
                    {
                        imageThumbnail.Dispose();
                    }
                    if(imageWatermark!=null)
                    {
                        imageWatermark.Dispose();
                    }
                }
            }

            else//保存其它类型的文件
            {
                // Non-image files are written from the stream unchanged.
                virtualIO.Write(path+fileName,false,stream);
            }

            // Sites above 0 get a token with both IDs: site 3, server 5, path 'a/' and name
            // 'b.jpg' give '{$file3-5}a/b.jpg'. Site 0 or below gives '{$file5}a/b.jpg'.
            if(siteID>0)
            {
                return "{$file"+siteID+"-"+serverID+"}"+path+fileName;
            }

            return "{$file"+serverID+"}"+path+fileName;
        }

        /// <summary>
        /// Chooses the folder from the server's stored save format and passes every other argument
        /// through to the core overload. An empty path from format 1 skips the folder check.
        /// </summary>
        public static string UploadFile(string physicalApplicationPath,int siteID,int serverID,string fileName,bool isKeepOriginalName,bool enableRewrite,System.IO.Stream stream,int maxImageWidth,int maxImageHeight,int watermarkMode)
        {
            DAL.Server serverDal=new DAL.Server();

            string path=GetUploadPath(siteID,serverDal.GetSaveFormat(siteID,serverID));

            if(path!="")
            {
                VirtualIO virtualIO=new VirtualIO(physicalApplicationPath,siteID,serverID);

                if(!virtualIO.ExistsDirectory(path))
                {
                    virtualIO.CreateDirectory(path);
                }
            }

            return UploadFile(physicalApplicationPath,siteID,serverID,path,fileName,isKeepOriginalName,enableRewrite,stream,maxImageWidth,maxImageHeight,watermarkMode);
        }

        /// <summary>
        /// Same as the overload above, except the watermark mode is the defaultwatermarkmode
        /// attribute of application.config, read again on each call.
        /// </summary>
        public static string UploadFile(string physicalApplicationPath,int siteID,int serverID,string fileName,bool isKeepOriginalName,bool enableRewrite,System.IO.Stream stream,int maxImageWidth,int maxImageHeight)
        {
            DAL.Server serverDal=new DAL.Server();

            string path=GetUploadPath(siteID,serverDal.GetSaveFormat(siteID,serverID));

            if(path!="")
            {
                VirtualIO virtualIO=new VirtualIO(physicalApplicationPath,siteID,serverID);

                if(!virtualIO.ExistsDirectory(path))
                {
                    virtualIO.CreateDirectory(path);
                }
            }

            XmlDocument siteApplicationConfigDoc=LordaTor.IOUtility.ConfigFile.Read(physicalApplicationPath+"application.config");
            int watermarkMode=int.Parse(siteApplicationConfigDoc.GetElementsByTagName("upload").Item(0).Attributes["defaultwatermarkmode"].Value);

            return UploadFile(physicalApplicationPath,siteID,serverID,path,fileName,isKeepOriginalName,enableRewrite,stream,maxImageWidth,maxImageHeight,watermarkMode);
        }

        /// <summary>
        /// Uploads into a dated temp/ folder whatever the save format, takes watermark and size
        /// defaults from application.config, and returns a full URL instead of a token.
        /// </summary>
        public static string UploadFile(string physicalApplicationPath,int siteID,int serverID,string fileName,bool isKeepOriginalName,bool enableRewrite,System.IO.Stream stream)
        {
            // Uses local time with unpadded month and day, e.g. 'temp/YYYY/3/7/'.
            string path="temp/"+System.DateTime.Now.Year+"/"+System.DateTime.Now.Month+"/"+System.DateTime.Now.Day+"/";
            VirtualIO virtualIO=new VirtualIO(physicalApplicationPath,siteID,serverID);
                
            if(!virtualIO.ExistsDirectory(path))
            {
                virtualIO.CreateDirectory(path);
            }

            XmlDocument siteApplicationConfigDoc=LordaTor.IOUtility.ConfigFile.Read(physicalApplicationPath+"application.config");
            int watermarkMode=int.Parse(siteApplicationConfigDoc.GetElementsByTagName("upload").Item(0).Attributes["defaultwatermarkmode"].Value);
            int maxImageWidth=int.Parse(siteApplicationConfigDoc.GetElementsByTagName("upload").Item(0).Attributes["defaultmaximagewidth"].Value);
            int maxImageHeight=int.Parse(siteApplicationConfigDoc.GetElementsByTagName("upload").Item(0).Attributes["defaultmaximageheight"].Value);

            string fullFileName=UploadFile(physicalApplicationPath,siteID,serverID,path,fileName,isKeepOriginalName,enableRewrite,stream,maxImageWidth,maxImageHeight,watermarkMode);

            // Splitting '{$file3-5}temp/YYYY/3/7/b.jpg' on '{$file' and '}' with empty entries
            // removed gives ['3-5', 'temp/YYYY/3/7/b.jpg'], so p[1] is the path and name relative
            // to the server root.
            string[] p=fullFileName.Split(new string[2]{"{$file","}"},System.StringSplitOptions.RemoveEmptyEntries);
            
            DAL.Server serverDal=new DAL.Server();

            // The server's base URL from the DAL is joined to that relative path with no separator
            // added.
            return serverDal.GetUrl(siteID,serverID)+p[1];
        }
    }
}
