/*
 * xUnit tests that run Repository against a real hg executable at a fixed path. Each test works in
 * its own fresh temporary folder, so no state is shared between tests. Together they cover init,
 * status, adding and committing, revision history and restoring, deleting, and the process
 * timeout.
 */
using System;
using System.IO;
using Rewinder.BO;
using Xunit;

namespace Rewinder.Tests
{
    public class RepositoryTests
    {
        /// <summary>
        /// The ExePath setter rejects a file that does not exist, so every test fails in
        /// NewRepository unless hg is installed here.
        /// </summary>
        private const string HgPath = "/usr/bin/hg";

        /// <summary>
        /// A GUID name under the system temp directory gives each call a new, empty folder.
        /// </summary>
        private static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        }

        private static Repository NewRepository(string folder)
        {
            return new Repository(folder) { ExePath = HgPath };
        }

        [Fact]
        public void InitPutsAFolderUnderVersionControl()
        {
            string folder = NewFolder();
            var repository = NewRepository(folder);
            // A plain folder without a .hg directory does not count as a repository.
            Assert.False(repository.Exists);

            repository.Init();
            Assert.True(repository.Exists);
            Assert.True(Directory.Exists(Path.Combine(folder, ".hg")));

            // A second Init is refused with a RepositoryException instead of initialising again.
            var ex = Assert.Throws<RepositoryException>(() => repository.Init());
            Assert.Equal("Repository already exists.", ex.Message);
            // The constructor checks that the folder exists, and the ExePath setter checks that
            // the file exists.
            Assert.Throws<DirectoryNotFoundException>(() => new Repository(Path.Combine(folder, "missing")));
            Assert.Throws<FileNotFoundException>(() => repository.ExePath = Path.Combine(folder, "missing-hg"));
        }

        [Fact]
        public void IsEmptyTellsWhetherThereIsARevision()
        {
            string folder = NewFolder();
            var repository = NewRepository(folder);
            // IsEmpty holds both before Init and after it; only a commit makes it false.
            Assert.True(repository.IsEmpty);

            repository.Init();
            Assert.True(repository.IsEmpty);

            File.WriteAllText(Path.Combine(folder, "notes.txt"), "first");
            // Status returns hg's status text, in which ? marks an untracked file.
            Assert.Contains("? notes.txt", repository.Status());
            repository.AddRemove();
            repository.Commit();
            Assert.False(repository.IsEmpty);

            // more output than a pipe holds
            for (int i = 0; i < 3000; i++)
            {
                File.WriteAllText(Path.Combine(folder, "untracked-file-" + i + ".txt"), "");
            }
            // A longer limit gives hg time to list 3000 names. Finding the last name shows that
            // the whole output was read.
            repository.ProcessTimeout = 30000;
            Assert.Contains("? untracked-file-2999.txt", repository.Status());
        }

        [Fact]
        public void SnapshotAddsAndCommitsNewFiles()
        {
            string folder = NewFolder();
            var repository = NewRepository(folder);
            repository.Init();
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "first");
            File.WriteAllText(Path.Combine(folder, "plan.md"), "plan");

            // AddRemove returns hg's output, which names each file it added.
            string added = repository.AddRemove();
            Assert.Contains("notes.txt", added);
            Assert.Contains("plan.md", added);
            repository.Commit();
            // An empty status means no file is left untracked or modified.
            Assert.Equal(string.Empty, repository.Status().Trim());
        }

        [Fact]
        public void RevisionsOfAFileAreListedAndRestored()
        {
            string folder = NewFolder();
            var repository = NewRepository(folder);
            repository.Init();
            string file = Path.Combine(folder, "notes.txt");
            File.WriteAllText(file, "first");
            repository.AddRemove();
            repository.Commit();
            File.WriteAllText(file, "second");
            // This commit needs no AddRemove because notes.txt is already tracked.
            repository.Commit();

            var revisions = repository.GetRevisionHistory(file);
            // Revisions come newest first, so index 1 is the first commit, whose content was
            // "first".
            Assert.Equal(2, revisions.Count);
            // RevisionNumber holds the full 40-digit hexadecimal changeset id.
            Assert.All(revisions, r => Assert.Matches("^[0-9a-f]{40}$", r.RevisionNumber));
            Assert.All(revisions, r => Assert.Equal(DateTime.Today, r.Date.Date));

            string restored = Path.Combine(NewFolder(), "restored.txt");
            revisions[1].SaveFile(restored);
            Assert.Equal("first", File.ReadAllText(restored));

            File.WriteAllText(Path.Combine(folder, "new.txt"), "new");
            // A file that was never committed gives an empty history, not an exception.
            Assert.Empty(repository.GetRevisionHistory(Path.Combine(folder, "new.txt")));
            Assert.Throws<RepositoryException>(() => repository.GetRevision(file, "0123456789abcdef"));
        }

        [Fact]
        public void DeleteDropsTheHistoryAndKeepsTheFiles()
        {
            string folder = NewFolder();
            var repository = NewRepository(folder);
            repository.Init();
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "first");
            repository.AddRemove();
            repository.Commit();

            repository.Delete();
            // Delete removes only the .hg directory and leaves the working files in place.
            Assert.False(Directory.Exists(Path.Combine(folder, ".hg")));
            Assert.True(File.Exists(Path.Combine(folder, "notes.txt")));
            Assert.False(repository.Exists);
        }

        [Fact]
        public void ACallThatOutlastsProcessTimeoutThrows()
        {
            var repository = NewRepository(NewFolder());
            // With a limit of 1, Status does not finish in time, and the wait ends in a
            // RepositoryException with a fixed message.
            repository.ProcessTimeout = 1;

            var ex = Assert.Throws<RepositoryException>(() => repository.Status());
            Assert.Equal("Timeout while waiting for command to complete.", ex.Message);
        }
    }
}
