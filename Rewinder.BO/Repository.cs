using System;
using System.IO;
using System.Diagnostics;
using System.Collections.ObjectModel;

namespace Rewinder.BO
{
    /// <summary>
    /// Class for managing an HG system repository
    /// </summary>
    public class Repository
    {
        private string rootFolder = string.Empty;
        private string exePath = "hg.exe";
        private DirectoryInfo repositoryDirectory = null;
        /// <summary>
        /// 600000 ms is ten minutes; WaitForExit treats -1 as waiting forever.
        /// </summary>
        private int processTimeout = 600000;

        /// <summary>
        /// The root folder where repository is located
        /// </summary>
        public string RootFolder
        {
            get
            {
                return rootFolder;
            }
        }

        /// <summary>
        /// Indicates if repository exists
        /// </summary>
        public bool Exists
        {
            get
            {
                try
                {
                    string result = Hg("root");
                    // hg root prints the enclosing repository, so a folder nested in some other
                    // repository is reported as not existing; the comparison ignores case and
                    // surrounding whitespace.
                    if (result.ToUpper().Trim() == this.rootFolder.ToUpper().Trim())
                    {
                        return true;
                    }
                    return false;
                }
                catch (RepositoryException rex)
                {
                    // Any other hg failure is rethrown rather than treated as absence.
                    if (rex.Message.ToLower().Contains(".hg not found"))
                    {
                        return false;
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Path to HG.exe (defaults to hg in same folder as this program, and then falls back to hg on the system path)
        /// </summary>
        public string ExePath
        {
            get
            {
                return exePath;
            }
            set
            {
                if (System.IO.File.Exists(value))
                {
                    exePath = value;
                }
                else
                {
                    throw new FileNotFoundException();
                }
            }
        }

        /// <summary>
        /// Gets or sets the amount of time, in milliseconds, to wait for the HG process to exit. The default is 600000 (10 minutes).
        /// </summary>
        public int ProcessTimeout
        {
            get
            {
                return processTimeout;
            }
            set
            {
                processTimeout = value;
            }
        }

        /// <summary>
        /// Whether the repository exists and has no revisions
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                const string emptyRepo = @"parent: -1:000000000000 tip (empty repository)";
                if (!this.Exists || Hg("summary").Contains(emptyRepo))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Instantiate a new instance of repository
        /// </summary>
        /// <param name="rootFolder">Root folder where repository exists or should be created, e.g. C:\mydata</param>
        public Repository(string rootFolder)
        {
            if (System.IO.Directory.Exists(rootFolder))
            {
                this.rootFolder = rootFolder;
                // The .hg path is fixed at construction; Delete and Init use it even if the folder
                // changes later.
                repositoryDirectory = new DirectoryInfo(rootFolder + @"\.hg");
            }
            else
            {
                throw new DirectoryNotFoundException();
            }
        }

        /// <summary>
        /// Gets status for the repository
        /// </summary>
        /// <returns>HG status result</returns>
        public string Status()
        {
            return Hg("status");
        }

        /// <summary>
        /// Initializes a new Repository
        /// </summary>
        public void Init()
        {
            // Both checks are needed: Exists is false for a nested folder even when a .hg
            // directory already sits here, and Init must not overwrite it.
            if (this.Exists || this.repositoryDirectory.Exists)
            {
                throw new RepositoryException("Repository already exists.");
            }

            // init
            Hg("init");
            this.repositoryDirectory.Refresh();

            // mark as hidden
            this.repositoryDirectory.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
        }

        /// <summary>
        /// Adds and removes 
        /// </summary>
        /// <returns>HG addremove result</returns>
        public string AddRemove()
        {
            return Hg("addremove");
        }

        /// <summary>
        /// Creates a commit
        /// </summary>
        /// <returns>HG commit result</returns>
        public string Commit()
        {
            // Arguments are appended after a space, so the command line becomes "commit  -m
            // "Rewinder""; when nothing changed hg may report on standard error, which surfaces as
            // a RepositoryException.
            return Hg("commit", @" -m ""Rewinder""");
        }

        /// <summary>
        /// Deletes an existing repositroy
        /// </summary>
        public void Delete()
        {
            // only delete if exists
            if (this.repositoryDirectory.Exists)
            {
                // Recursive delete removes the whole history but leaves the working files
                // untouched.
                this.repositoryDirectory.Delete(true);
            }
        }

        /// <summary>
        /// Gets a file revision
        /// </summary>
        /// <param name="fileName">Full path to file, e.g. c:\test.txt</param>
        /// <param name="revisionNumber">HG revision number</param>
        /// <returns>A FileRevision instance</returns>
        public FileRevision GetRevision(string fileName, string revisionNumber)
        {
            return new FileRevision(this, fileName, revisionNumber);
        }

        /// <summary>
        /// Gets all revisions of a file tracked in version control
        /// </summary>
        /// <param name="fileName">Full path to file, e.g. c:\test.txt</param>
        /// <returns>A collection of FileRevision instances</returns>
        public ObservableCollection<FileRevision> GetRevisionHistory(string fileName)
        {
            ObservableCollection<FileRevision> revisions = new ObservableCollection<FileRevision>();
            // The template emits full changeset hashes, one per line; blank lines are skipped so a
            // trailing newline adds no entry. An untracked file yields an empty collection.
            using (var reader = new StringReader(Hg("log", string.Format(@"--template ""{{node}}\n"" ""{0}""", fileName))))
            {
                string revision;
                while ((revision = reader.ReadLine()) != null)
                {
                    if (revision.Trim() != string.Empty)
                    {
                        revisions.Add(GetRevision(fileName, revision));
                    }
                }
                return revisions;
            }
        }

        internal string Hg(string command)
        {
            return Hg(command, string.Empty);
        }
        /// <summary>
        /// Utility method for spawning HG process and crawling results
        /// </summary>
        /// <param name="command">HG command to perform</param>
        /// <param name="arguments">HG arguments to include with command</param>
        /// <returns>HG process console result</returns>
        /// <exception cref="RepositoryException">HG wrote to standard error or timed out</exception>
        internal string Hg(string command, string arguments)
        {
            string result = string.Empty;

            // setup process
            ProcessStartInfo psi = new ProcessStartInfo();

            // defaults to hg on system path
            psi.FileName = exePath;

            // arugment list
            psi.Arguments = command + " " + arguments;

            // root folder
            psi.WorkingDirectory = rootFolder;

            // no shell
            psi.UseShellExecute = false;

            // output and error
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;

            // no window
            psi.CreateNoWindow = true;

            Console.WriteLine(@"-----------------------------------------------");
            Console.WriteLine("Begin: " + DateTime.Now);
            Console.WriteLine("Command: " + psi.WorkingDirectory + @"\" + psi.FileName + " " + psi.Arguments);

            // run process
            using (Process process = Process.Start(psi))
            {
                // read both pipes while HG runs, so a full pipe can't block it
                var stdOutput = process.StandardOutput.ReadToEndAsync();
                var stdError = process.StandardError.ReadToEndAsync();

                // wait for HG to close
                if (process.WaitForExit(this.processTimeout) == true)
                {
                    // check output
                    using (var stdReader = new StringReader(stdOutput.Result))
                    {
                        Console.WriteLine("StandardOutput:");
                        string line = string.Empty;
                        while ((line = stdReader.ReadLine()) != null)
                        {
                            result += line + Environment.NewLine;

                            Console.WriteLine(line);
                        }
                    }

                    // check error
                    using (var errReader = new StringReader(stdError.Result))
                    {
                        Console.WriteLine("StandardError:");
                        string errorResult = string.Empty;
                        string line = string.Empty;
                        while ((line = errReader.ReadLine()) != null)
                        {
                            errorResult += line + Environment.NewLine;

                            Console.WriteLine(line);
                        }

                        // Whitespace-only error output is ignored; anything else, including
                        // warnings, fails the whole call even when standard output was produced.
                        if (!string.IsNullOrWhiteSpace(errorResult))
                        {
                            throw new RepositoryException("\"" + psi.WorkingDirectory + @"\" + psi.FileName + " " + psi.Arguments + @""" ----> " + errorResult);
                        }
                    }
                }
                else
                {
                    //If the proccess timed out
                    process.Kill();
                    throw new RepositoryException("Timeout while waiting for command to complete.");
                }
            }

            Console.WriteLine("End: " + DateTime.Now);
            Console.WriteLine();
            return result;
        }
    }
}
