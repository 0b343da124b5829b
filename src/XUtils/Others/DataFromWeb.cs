/*
 * Downloads a file from a web address to a local path with WebClient, or downloads a zip archive,
 * extracts it into a directory and by default deletes the archive. Both methods return true on
 * success and false on any exception, so callers learn only whether every step finished.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;

namespace XUtils.Others
{
    class DataFromWeb
    {
        public static Boolean DownLoadFileFromWWW( String webLink, String webFileName, String targetDir, String targetFileName)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile( Path.Combine(webLink, webFileName),
                                        Path.Combine(targetDir, targetFileName));
                }
                return true;
            }
            catch (Exception ) { return false; }
        }
        public static Boolean DownloadZipFromWebAndExtract( string zipFileName, String webLinkFile,
                                                            String dirDownload, String dirTarget,
                                                            Boolean deleteZipFile = true)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(webLinkFile + @"/" + zipFileName,
                                        Path.Combine(dirDownload, zipFileName));
                }

                // Extraction starts only after the download completes. If extraction fails, for
                // instance because a file to extract already exists in dirTarget, the catch
                // returns false and the downloaded zip stays in dirDownload.
                ZipFile.ExtractToDirectory(Path.Combine(dirDownload, zipFileName), dirTarget );

                if (deleteZipFile)
                {
                    File.Delete(Path.Combine(dirDownload, zipFileName));
                }

                return true;
            }
            catch (Exception ) { return false;  }
        }
    }
}
