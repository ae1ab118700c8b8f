using System;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;

namespace NorleRio
{
    /// <summary>
    /// Directory helpers that swallow exceptions and return false, empty or null on failure.
    /// </summary>
    public static class myDirectory
    {
        /// <summary>Check to see if a directory exists</summary>
        /// <param name="DirectoryName">The name of the directory to find</param>
        /// <returns>True if the directory is successfully found; otherwise, false.</returns>
        public static bool Exists(string DirectoryName)
        {
            bool ret = false;
            try
            {
                ret = System.IO.Directory.Exists(DirectoryName);
            }
            catch { }

            return ret;
        }

        /// <summary>Delete a directory</summary>
        /// <param name="DirectoryName">The name of the directory to delete</param>
        public static void Delete(string DirectoryName)
        {
            try
            {
                System.IO.Directory.Delete(DirectoryName);
            }
            catch { }
        }

        /// <summary>Get the files in a directory</summary>
        /// <param name="path">The directory to search</param>
        /// <returns>An array of file names.</returns>
        public static string[] GetFiles(String path)
        {
            string[] files = new string[0];

            try
            {
                files = System.IO.Directory.GetFiles(path);
            }
            catch { }
            return files;
        }

        /// <summary>Get the files in a directory that match a search pattern</summary>
        /// <param name="path">The directory to search. </param>
        /// <param name="searchPattern">The search string, such as "System.txt".</param>
        /// <returns>An array of file names.</returns>
        public static string[] GetFiles(String path, String searchPattern)
        {

            string[] files = new string[0];

            try
            {
                files = System.IO.Directory.GetFiles(path, searchPattern);
            }
            catch { }

            return files;
        }

        /// <summary>Create a directory</summary>
        /// <param name="DirectoryName">The name of the directory to create</param>
        public static DirectoryInfo Create(string DirectoryName)
        {
            DirectoryInfo dInfo = null;

            try
            {
                dInfo = System.IO.Directory.CreateDirectory(DirectoryName);
            }
            catch { }

            return dInfo;
        }

        public static DirectoryInfo Create(string DirectoryName, DirectorySecurity di)
        {
            DirectoryInfo dInfo = null;

            try
            {
                dInfo = System.IO.Directory.CreateDirectory(DirectoryName, di);
            }
            catch { }

            return dInfo;
        }

        public static DirectoryInfo CreateDirectory(string DirectoryName, DirectorySecurity di)
        {
           return  Create(DirectoryName, di);
        }

        public static DirectoryInfo CreateDirectory(string DirectoryName)
        {
            return Create(DirectoryName);
        }

        /// <summary>
        /// Grants Modify to the web server accounts on the directory and everything beneath it; a
        /// rule for an account that does not exist is skipped.
        /// </summary>
        private static DirectorySecurity addASPNet(DirectorySecurity ds)
        {
            FileSystemRights fsr = FileSystemRights.Modify;

            //   add permissions need by aspnet

            try
            {
                ds.AddAccessRule(
                    new FileSystemAccessRule("iusr_" + Environment.MachineName, fsr,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow)
                );
            }
            catch { }

            try
            {
                ds.AddAccessRule(
                    new FileSystemAccessRule("iis_wpg", fsr,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow)
                );
            }
            catch { }

            return ds;
        }

        public static void addASPNet(string DirectoryName)
        {
            // Reading the ACL is outside any try, so a missing directory throws here.
            DirectorySecurity ds = System.IO.Directory.GetAccessControl(DirectoryName);

            ds = addASPNet(ds);

            try
            {
                System.IO.Directory.SetAccessControl(DirectoryName, ds);
            }
            catch { }

        }

        /// <summary>
        /// Creates the directory with Administrators full control and the web server rules, or adds
        /// the web server rules to an existing directory. Returns null if creation failed.
        /// </summary>
        public static DirectoryInfo MakeWriteableDir(string DirectoryName)
        {
            DirectoryInfo di;
            if (!myDirectory.Exists(DirectoryName))
            {
                DirectorySecurity ds = new DirectorySecurity();

                try
                {
                    ds.AddAccessRule(
                        new FileSystemAccessRule("Administrators", FileSystemRights.FullControl,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow)
                    );
                }
                catch { }

                di = myDirectory.CreateDirectory(DirectoryName, myDirectory.addASPNet(ds));
            }
            else
            {
                myDirectory.addASPNet(DirectoryName);
                
                di = new DirectoryInfo(DirectoryName);
            }

            return di;
        }
    }
}
