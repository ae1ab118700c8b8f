/*
 * Queues timestamped log lines in memory and appends them to a text file when flushed or when the
 * queue reaches maxItems. Every constructor sets the mode flags and then calls startMessL, which
 * resolves the path, picks the file and queues the opening line. In per-day mode the file name
 * carries a day number from GetDtFileName, and iFlush moves to a new file when that number
 * changes.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;

namespace NorleRio
{
	public class MessLog : ArrayList
	{
        private const string DATEFORMAT = "HH:mm:ss.fff dd/MM/yy";
        /// <summary>
        /// Add writes the queue out once Count reaches this value; zero or less turns that off.
        /// </summary>
        public int maxItems = 250;
        private string fLogFileName;
        private string fLogPath;
        private string OpenFile;
        private int LastDay = -1;
        private bool OverWrite;
        private bool OnePerDay;
        private bool FullMonth;
        private bool noStartMsg;
        /// <summary>
        /// When true, the next write puts a version header line before the entries.
        /// </summary>
        private bool AddVersion = true;

        private void startMessL()
        {
            if (fLogFileName.Length == 0)
            {
                fLogFileName = "Messages.log";
            }

            // A name starting with a backslash or a drive letter stays as given; any other name is
            // placed under ApplicationPath.
            if (!fLogFileName.StartsWith("\\") && !fLogFileName.Substring(1, 1).Equals(":"))
            {
                fLogFileName = MessLog.ApplicationPath() + fLogFileName;
            }

            fLogFileName = Path.GetFullPath(fLogFileName);
            fLogPath = Path.GetDirectoryName(fLogFileName);
            // Per-day mode sets LastDay here through GetDtFileName, so a flush later the same day
            // appends. Only single-file mode clears an old file at start.
            if (OnePerDay)
            {
                OpenFile = this.GetDtFileName();
            }
            else
            {
                OpenFile = fLogFileName;
                if (OverWrite && myFile.Exists(OpenFile))
                    myFile.Delete(OpenFile);
            }
            // check if the directory exists
            try
            {
                if (!myDirectory.Exists(Path.GetDirectoryName(OpenFile)))
                    myDirectory.Create(Path.GetDirectoryName(OpenFile));
            }
            catch { }

            if (!noStartMsg)
                this.Add("Start Log");
            AddVersion = !noStartMsg;
        }
        
		public MessLog(string FileName)
		{
			this.fLogFileName =FileName;
			this.OverWrite = true;
			this.OnePerDay = true;
			this.FullMonth = false;			
            this.noStartMsg = false;
			this.startMessL();
		}

        public MessLog(string FileName, bool noLeadMsg)
        {
            this.fLogFileName = FileName;
            this.OverWrite = true;
            this.OnePerDay = true;
            this.FullMonth = false;
            this.noStartMsg = noLeadMsg;
            this.startMessL();
        }

		public MessLog(string FileName, bool OverWr, bool OnePD, bool KeepMonth)
		{
            this.fLogFileName = FileName;
			this.FullMonth = KeepMonth;
			this.OverWrite = OverWr;
			this.OnePerDay = OnePD;
            this.noStartMsg = false;
			this.startMessL();
		}

        public MessLog(string FileName, bool OverWr, bool OnePD, bool KeepMonth, bool noLeadMsg)
        {
            this.fLogFileName = FileName;
            this.FullMonth = KeepMonth;
            this.OverWrite = OverWr;
            this.OnePerDay = OnePD;
            noStartMsg = noLeadMsg;
            this.startMessL();
        }

		~MessLog()
		{
            if (!noStartMsg)
                Flush("End Log");
            else
                Flush("");
		}

		/// <summary>
		/// Returns the new entry's index, or 0 when this entry filled the queue and the write
		/// cleared it.
		/// </summary>
		public override int Add(object mess)
		{
			int RC = base.Add(System.DateTime.Now.ToString(DATEFORMAT) + " - " + mess);
			
            if (maxItems > 0 && Count >= maxItems) 
            {
                iFlush("");
                RC = 0;
            }

			return RC;
		}

		public void Flush(string msg, params object [] args) 
		{
			iFlush(String.Format(msg,args));
		}

		public void Flush(string msg) 
		{
			iFlush(msg);
		}

		public void Flush()
		{
			iFlush("");
		}

		/// <summary>
		/// A non-empty msg joins the same batch. With nothing queued, no file is opened and no day
		/// check happens.
		/// </summary>
		private void iFlush(string msg)
		{
			if (msg.Length > 0) 
                Add(msg);

			if (this.Count > 0) 
			{
				int Day;
				if(this.OnePerDay)
				{
					// With FullMonth the day is the day of the month, 1 to 31; otherwise it is the
					// weekday, Sunday 1 to Saturday 7.
					if(FullMonth)
						Day = DateTime.Now.Day;
					else
						Day = (int)DateTime.Now.DayOfWeek + 1;

					if(LastDay != Day)
					{
						OpenFile = this.GetDtFileName();
						// Deleting on a day change makes the files a rolling set: last cycle's
						// file for that day is replaced, not appended to.
						if (OverWrite)
						{
							if (myFile.Exists(OpenFile))
								myFile.Delete(OpenFile);
	                        AddVersion = !noStartMsg; 
						}
					}
				}
                try
                {
                    FileStream fStream = new FileStream(OpenFile, FileMode.OpenOrCreate);
                    try
                    {
                        StreamWriter sWriter = new StreamWriter(fStream);
                        try
                        {
                            // OpenOrCreate keeps old content, and this seek makes each batch an
                            // append.
                            fStream.Seek(0, SeekOrigin.End);
                            if (AddVersion) 
                            {
                                try
                                {
                                    sWriter.WriteLine(".....................  Version - " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
                                }
                                catch { }
                                AddVersion = false;
                            }

                            for (int i = 0; i < this.Count; i++)
                            {
                                sWriter.WriteLine(this[i]);
                            }
                            // The queue is cleared only after every line is written, so a failed
                            // write leaves the entries queued for the next flush.
                            this.Clear();
                        }
                        finally
                        {
                            sWriter.Close();
                        }
                    }
                    finally
                    {
                        fStream.Close();
                    }
                }
                catch { }
			}
		}
    
		/// <summary>
		/// Also sets LastDay, which marks the current day as handled. For Messages.log on a Tuesday
		/// without FullMonth the day is 3, giving fLogPath plus \Messages3.log.
		/// </summary>
		public string GetDtFileName()
		{
			string Ext,DtFileName;
			
			Ext = Path.GetExtension(fLogFileName);
			
			if(FullMonth)
				this.LastDay = DateTime.Now.Day;
			else
				this.LastDay = (int)DateTime.Now.DayOfWeek + 1;

			DtFileName = fLogPath +"\\"+ Path.GetFileNameWithoutExtension(fLogFileName) + this.LastDay.ToString() + Ext;
        
			return DtFileName;
		}

		//
		// Get the directory exe
		//
		public static string ApplicationPath()
		{
			string StrTemp;
			int IStartPost;		
			
			StrTemp = System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase;
			IStartPost = StrTemp.LastIndexOf("/");
			if(IStartPost >=0)
				StrTemp = StrTemp.Replace('/','\\');
			
			if (StrTemp.ToLower().StartsWith("file:")) 
			{
				StrTemp = StrTemp.Substring(5);
				IStartPost = StrTemp.IndexOf(":");
				if(IStartPost >= 0)
				{
					StrTemp = StrTemp.Substring(IStartPost-1);
				}
			}

			// Cuts everything after the last backslash, keeping the backslash; with no backslash
			// the result is empty.
			IStartPost = StrTemp.LastIndexOf("\\");
			if(IStartPost == -1)
				StrTemp = "";
			else
				StrTemp = StrTemp.Remove(IStartPost+1, StrTemp.Length-IStartPost-1);

			// A folder ending in \bin\ loses four characters, so C:\dir\bin\ becomes C:\dir\.
			if (StrTemp.ToLower().EndsWith("\\bin\\")) 
			{
				StrTemp = StrTemp.Substring(0,StrTemp.Length-4);
			}

			return StrTemp;
		}
	}
}
