/*
 * Thin wrappers over System.IO.File that swallow every exception: Exists reports false, Delete and
 * Move do nothing, and Create returns null when the call fails.
 */
using System.IO;

namespace NorleRio
{
    public static class myFile
    {
        public static bool Exists(string Filename)
        {
            return Exists(Filename, false);
        }

        /// <summary>
        /// check to see if the file exists
        /// </summary>
        public static bool Exists(string Filename, bool showMsg)
        {
            bool ret = false;
            try
            {
                ret = System.IO.File.Exists(Filename);
            }
            catch { }

            return ret;
        }

        public static void Delete(string Filename)
        {
            Delete(Filename, false);
        }

        public static void Delete(string Filename, bool showMsg)
        {
            try
            {
                System.IO.File.Delete(Filename);
            }
            catch { }
        }

        public static void Move(string fFilename, string tFilename)
        {
            Move(fFilename, tFilename, false);
        }

        /// <summary>
        /// With mkUnique the target gets a numbered suffix until no file has that name: if a.txt
        /// exists it tries a_1.txt, then a_2.txt, always built from the original base name. The
        /// chosen name is returned even if the move itself fails.
        /// </summary>
        public static string Move(string fFilename, string tFilename, bool mkUnique)
        {
            if (mkUnique)
            {
                int ctr = 1;
                string ext = System.IO.Path.GetExtension(tFilename);
                string fn = System.IO.Path.GetFileNameWithoutExtension(tFilename);
                while (Exists(tFilename))
                {
                    tFilename = Path.Combine(Path.GetDirectoryName(tFilename), fn + "_" + (ctr++).ToString() + ext);
                }
            }


            try
            {
                System.IO.File.Move(fFilename, tFilename);
            }
            catch { }

            return tFilename;
        }

        /// <summary>
        /// The caller owns the returned stream and must close it.
        /// </summary>
        public static System.IO.FileStream Create(string Filename)
        {
            System.IO.FileStream fs = null;
            try
            {
                fs = System.IO.File.Create(Filename);
            }
            catch { }
            return fs;
        }
    }
}
