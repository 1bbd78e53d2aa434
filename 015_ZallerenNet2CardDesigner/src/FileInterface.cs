/*
 * Moves card designer data between local disk and the database through DataAccess.
 * UploadSystemFileIfRequired saves one XML file from beside the executing assembly, unless its
 * name is already in the supplied list. UploadDBFilesIfRequired reads every file in the UploadPath
 * folder. It saves the four known data files as settings and any other file as a template,
 * deleting each file after saving it. DownloadDBFilesIfRequired writes those four settings back
 * out to the DownloadPath folder. Both folder methods do nothing when their app setting is missing
 * or the folder does not exist.
 */
using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Reflection;

using log4net;

namespace Zalleren.Net2.CardDesigner
{
    public static class FileInterface
    {
        /// <summary>
        /// Keeps its leading dot, but GetFullPath adds its own dot, so callers trim the dot before
        /// passing this in.
        /// </summary>
        const string XML_FILE_EXT = ".xml";

        const string UPLOAD_PATH_KEY = "UploadPath";
        const string DOWNLOAD_PATH_KEY = "DownloadPath";

        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);                        

        public static string GetFullPath(string file, string extension)
        {
            // Joins the name and extension with a dot, so ("settings", "xml") gives "settings.xml"
            // in the executing assembly's folder; passing ".xml" would give "settings..xml".
            string fileName = String.Format("{0}.{1}", file, extension);
            FileInfo thisExe = new FileInfo(Assembly.GetExecutingAssembly().Location);
            return Path.Combine(thisExe.DirectoryName, fileName);
        }
        
        public static void UploadSystemFileIfRequired(ArrayList list, string sysFileName)
        {
            string content = String.Empty;
            try
            {
                DataAccess api = new DataAccess();

                // The list holds names already stored on the server; ArrayList.Contains uses
                // string equality here, so the match is exact and case-sensitive.
                if (!list.Contains(sysFileName))
                {
                    string pathName = GetFullPath(sysFileName, XML_FILE_EXT.TrimStart('.'));
                    if (File.Exists(pathName))
                    {
                        content = File.ReadAllText(pathName);
                        // The setting is stored under the bare name, without the extension used to
                        // find the file.
                        api.SaveSetting(sysFileName, content, false);
                    }
                    else
                    {
                        _logger.Error(sysFileName + " settings file does not exist on disk");
                    }
                }
                else
                {
                    _logger.Info(sysFileName + " settings file already on server");
                }
            }
            catch (Exception ex)
            {
                // Every failure, including one from the DataAccess constructor, is rethrown with
                // the file name attached, so the caller must handle it.
                throw new Exception($"Failed to upload '{sysFileName}' from disk", ex);
            }
        }

        public static void UploadDBFilesIfRequired()
        {
            // Updated for each file so the catch block can log which file was being processed when
            // it failed.
            string fileName = String.Empty;
            // Built outside the try, so a failure in the constructor reaches the caller instead of
            // being logged.
            DataAccess api = new DataAccess();
            string data = string.Empty;

            try
            {
                // If the key is not set in the applications (app.config) file then do not proceed
                if (ConfigurationManager.AppSettings[UPLOAD_PATH_KEY] != null)
                {
                    // if the directory does not exist then do not proceed
                    string path = ConfigurationManager.AppSettings[UPLOAD_PATH_KEY];
                    if (Directory.Exists(path))
                    {
                        // otherwise get the list of files holding template data and upload them
                        string[] templates = Directory.GetFiles(path);
                        // An exception ends the whole loop; files already handled have been
                        // deleted, and the rest stay on disk to be picked up by a later call.
                        foreach (string temp in templates)
                        {
                            fileName = temp;

                            // The match is on the whole path joined with Path.Combine, so a
                            // configured path with or without a trailing separator matches the
                            // four data files.
                            if (temp.Equals(Path.Combine(path, CurrentTemplate.DATA_CARDSIZE_FILE)))
                            {
                                data = File.ReadAllText(temp);
                                api.SaveSetting(CurrentTemplate.DATA_CARDSIZE_FILE, data, false);

                                // remove the card size file from disk
                                File.Delete(temp);
                                continue;
                            }

                            if (temp.Equals(Path.Combine(path, CurrentTemplate.DATA_TEMPLATE_FILE)))
                            {
                                data = File.ReadAllText(temp);
                                api.SaveSetting(CurrentTemplate.DATA_TEMPLATE_FILE, data, false);

                                // remove the card items file from disk
                                File.Delete(temp);
                            }
                            else if (temp.Equals(Path.Combine(path, CurrentTemplate.DATA_OTHER_FILE)))
                            {
                                data = File.ReadAllText(temp);
                                api.SaveSetting(CurrentTemplate.DATA_OTHER_FILE, data, false);

                                // remove the other data file from disk
                                File.Delete(temp);
                            }
                            else if (temp.Equals(Path.Combine(path, CurrentTemplate.DATA_LIST_ELEMENT_FILE)))
                            {
                                data = File.ReadAllText(temp);
                                api.SaveSetting(CurrentTemplate.DATA_LIST_ELEMENT_FILE, data, false);

                                // remove the list elements file from disk
                                File.Delete(temp);
                            }
                            else
                            {
                                // read the file
                                data = File.ReadAllText(temp);

                                // FileInfo is used only to get the file name without its folder.
                                FileInfo f = new FileInfo(temp);

                                // and save it to the database linked to the current template 
                                string templateName = f.Name.Replace(CurrentTemplate.XML_FILE_EXT, string.Empty);
                                // Any file that is not one of the four data files is treated as a
                                // template, whatever its extension.
                                api.SaveTemplate(templateName, data);

                                // remove the file from disk
                                File.Delete(temp);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the failing path and then swallowed, so the caller cannot
                // tell that the upload stopped partway.
                _logger.Error("UploadDesignerDataIfRequired - " + fileName, ex);
            }
        }

        /// <summary>
        /// There is no try/catch here, so database and I/O exceptions reach the caller; a failure
        /// partway leaves the earlier files already written.
        /// </summary>
        public static void DownloadDBFilesIfRequired()
        {
            DataAccess api = new DataAccess();
            string data;

            // if the key is not set in the applications (app.config) file then do not proceed
            if (ConfigurationManager.AppSettings[DOWNLOAD_PATH_KEY] != null)
            {
                string path = ConfigurationManager.AppSettings[DOWNLOAD_PATH_KEY];
                if (Directory.Exists(path))
                {
                    data = api.GetSetting(CurrentTemplate.DATA_CARDSIZE_FILE, false);
                    // The folder and file name are joined with a literal backslash rather than
                    // Path.Combine, and any existing file with the same name is overwritten.
                    File.WriteAllText(string.Format(@"{0}\{1}", path, CurrentTemplate.DATA_CARDSIZE_FILE), data);

                    data = api.GetSetting(CurrentTemplate.DATA_LIST_ELEMENT_FILE, false);
                    File.WriteAllText(string.Format(@"{0}\{1}", path, CurrentTemplate.DATA_LIST_ELEMENT_FILE), data);

                    data = api.GetSetting(CurrentTemplate.DATA_TEMPLATE_FILE, false);
                    File.WriteAllText(string.Format(@"{0}\{1}", path, CurrentTemplate.DATA_TEMPLATE_FILE), data);

                    data = api.GetSetting(CurrentTemplate.DATA_OTHER_FILE, false);
                    File.WriteAllText(string.Format(@"{0}\{1}", path, CurrentTemplate.DATA_OTHER_FILE), data);
                }
            }
        }
    }
}
