using System;
using System.IO;
using System.Globalization;
namespace Rewinder.BO
{
    /// <summary>
    /// Class that holds a specific file revision
    /// </summary>
    public class FileRevision
    {
        private string fileName = string.Empty;
        /// <summary>
        /// Name of full file, e.g. C:\test.txt
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName;
            }
        }

        private string revisionNumber = string.Empty;
        /// <summary>
        /// Revision number in HG format
        /// </summary>
        public string RevisionNumber
        {
            get 
            {
                return revisionNumber;
            }
        }

        private DateTime date = DateTime.MinValue;
        /// <summary>
        /// Data that revision was made
        /// </summary>
        public DateTime Date
        {
            get
            {
                return date;
            }
        }

        private Repository repository;
        /// <summary>
        /// Repository instance where file belongs
        /// </summary>
        public Repository Repository
        {
            get
            {
                return repository;
            }
        }

        /// <summary>
        /// Instantiates a new instance of FileRevision
        /// </summary>
        /// <param name="repository">Repository instance where file belongs</param>
        /// <param name="fileName">Full path to file to restore, e.g. "C:\test.txt"</param>
        /// <param name="revisionNumber">HG revision number to restore</param>
        public FileRevision(Repository repository, string fileName, string revisionNumber)
        {
            this.repository = repository;
            this.fileName = fileName;
            this.revisionNumber = revisionNumber;
            // Each instance spawns one hg process here, so building a history of n revisions runs
            // n + 1 hg commands.
            this.date = GetDate();
        }

        /// <summary>
        /// Restores current revision to a file
        /// </summary>
        /// <param name="fileName">Full path to restore to, e.g. "C:\test.txt"</param>
        public void SaveFile(string fileName)
        {
            // The -o target is written by hg itself, so the restore path is taken relative to the
            // repository root unless it is absolute.
            repository.Hg("cat", string.Format(@"-o ""{0}"" -r {1} ""{2}""", fileName, revisionNumber, this.fileName));
        }

        /// <summary>
        /// Method thats gets the current local data for the file's revision
        /// </summary>
        /// <returns>The date this revision was committed.</returns>
        private DateTime GetDate()
        {
            // The template prints one line per matching changeset with seconds and a numeric
            // offset, which the format string below must match exactly; a line of another shape
            // makes ParseExact throw rather than fall back.
            string result = repository.Hg("log", string.Format(@"-r {0} --template ""{{date|isodatesec}}\n"" ""{1}""", revisionNumber, fileName));
            using (var reader = new StringReader(result))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Only the first line is parsed; the loop returns on its first pass, so a
                    // revision range yielding several lines still gives one date.
                    return DateTime.ParseExact(line, "yyyy-MM-dd HH:mm:ss zzzz", CultureInfo.InvariantCulture);
                }
                // Reached when hg prints nothing, e.g. the file is not part of the given revision.
                return DateTime.MinValue;
            }
        }
    }
}
