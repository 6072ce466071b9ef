/*
 * Loads a Configuration from the XML file named by the first argument, which must be given. For
 * each listed folder it makes sure a Mercurial repository exists, adds and removes files to match
 * the disk, and commits. It then prints the revisions of each file.
 */
using System;
using System.IO;
using Rewinder.BO;
using Rewinder.Utilities;

namespace Rewinder.Example
{
    /// <summary>
    /// Example.exe &lt;configuration file&gt; [&lt;path to hg&gt;]: takes a snapshot of each configured
    /// folder and prints the revisions of its files.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var configuration = Utility.Load<Configuration>(args[0]);
            foreach (string folder in configuration.Folders)
            {
                var repository = new Repository(folder);
                // An optional second argument sets the hg executable, before Init, so every later
                // command on this repository uses it.
                if (args.Length > 1)
                {
                    repository.ExePath = args[1];
                }
                if (!repository.Exists)
                {
                    repository.Init();
                }
                repository.AddRemove();
                repository.Commit();

                // GetFiles lists only the folder's top level, so files in subfolders are committed
                // but not printed.
                foreach (string file in Directory.GetFiles(folder))
                {
                    foreach (FileRevision revision in repository.GetRevisionHistory(file))
                    {
                        Console.WriteLine("{0} {1} {2}", file, revision.RevisionNumber, revision.Date);
                    }
                }
            }
        }
    }
}
