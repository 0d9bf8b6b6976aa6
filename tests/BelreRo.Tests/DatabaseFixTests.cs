/*
 * Exercises DatabaseFix against the sample database. It covers running GO-separated SQL scripts
 * and collecting their failures, logging refused fixes, and storing and comparing the database
 * version. It also covers the FIX, DyNamitDoWork and CreateForDbMOdule runs, which read files
 * written beside the program. Failures show up in three places checked here: HasErrors with
 * ErrorList, the ListBox given to the constructor, and log files in the program's logs folder.
 * Each test calls SampleDatabase.Ensure first and creates its tables and rows in the one shared
 * database.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelreRo.Tests
{
    public class DatabaseFixTests
    {
        private readonly DataAccess data = new DataAccess();

        public DatabaseFixTests()
        {
            SampleDatabase.Ensure();
        }

        /// <summary>
        /// Reads a log from the program's logs folder and gives an empty string when that file has
        /// not been written yet.
        /// </summary>
        private static string Log(string name)
        {
            string path = Path.Combine(Application.StartupPath, "logs", name);
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        [Fact]
        public void ScriptRunsEachStatementAndLogsFailures()
        {
            string path = Path.Combine(Path.GetTempPath(), "belrero-script.sql");
            // The script holds four GO batches: a create, a comment plus an insert, a repeated
            // create, and an insert into a table that does not exist.
            File.WriteAllText(path, "CREATE TABLE script_table (id bigint)\nGO\n-- a comment\nINSERT INTO script_table VALUES (1)\nGO\n"
                + "CREATE TABLE script_table (id bigint)\nGO\nINSERT INTO no_such_table VALUES (1)\nGO\n");
            var box = new ListBox();
            var fix = new DatabaseFix(box);

            fix.readAndRunSql(path);
            // The insert ran even though later batches failed, so each batch runs on its own; the
            // table holds exactly one row.
            Assert.Equal(1L, data.ExecuteScalar(CnnString.Get(), "SELECT count(*) FROM script_table"));
            Assert.True(fix.HasErrors);
            Assert.StartsWith("50000     ", fix.ErrorList);
            Assert.Contains("no_such_table", fix.ErrorList);
            // ErrorList is expected to be one line that starts with a space-padded error number
            // and names the missing table. The same text is expected as the last ListBox item.
            Assert.Single(fix.ErrorList.Trim().Split('\n'));
            Assert.Equal(fix.ErrorList.Trim(), box.Items[box.Items.Count - 1]);

            // A missing script file raises no exception; it only adds "No Update File :" followed
            // by the path to the ListBox.
            fix.readAndRunSql(path + ".missing");
            Assert.Equal("No Update File :" + path + ".missing", box.Items[box.Items.Count - 1]);

            // A script given as a string goes through the same GO splitting; the repeated create
            // is expected to add 2714 to ErrorList.
            fix.readAndRunSqlFromStringWithGO("CREATE TABLE script_table (id bigint)\nGO\n");
            Assert.Contains("2714", fix.ErrorList);
            File.Delete(path);
        }

        [Fact]
        public void FixesLogWhatTheServerRefuses()
        {
            var box = new ListBox();
            var fix = new DatabaseFix(box);

            // the stand-in refuses the T-SQL "IF EXISTS ... DROP PROCEDURE", then runs the definition
            fix.FixSP("sp_made", "CREATE TABLE sp_made (id bigint)");
            // A refused statement in FixSP sets HasErrors and lists "SP:" plus the procedure name.
            // The definition still runs, so sp_made exists and has no rows.
            Assert.True(fix.HasErrors);
            Assert.Contains("SP:sp_made", box.Items.Cast<string>());
            Assert.Equal(0L, data.ExecuteScalar(CnnString.Get(), "SELECT count(*) FROM sp_made"));

            // ErrorList is cleared so the next assertion sees only the error from sprawdz_kolumne.
            fix.ErrorList = "";
            fix.sprawdz_kolumne("ew1_towary", "nowa", "int", "0");
            Assert.StartsWith(" sprawdz_kolumne ERRORR ", fix.ErrorList);
        }

        [Fact]
        public void VersionIsStoredAndCheckedAgainstTheProgram()
        {
            var fix = new DatabaseFix();
            // Deleting the dbCurrNumber option leaves no stored version. HaveToFix then reports
            // true, and reading DbNumber throws.
            SampleDatabase.Run("DELETE FROM dbo.ew1_opcje WHERE nazwa = 'dbCurrNumber'");
            Assert.True(fix.HaveToFix());
            Assert.Throws<InvalidOperationException>(() => fix.DbNumber);

            // A stored 9.05.04 still needs fixing while 9.05.05 does not. The setter writes its
            // value into ew1_opcje.
            fix.DbNumber = "9.05.04";
            Assert.Equal("9.05.04", fix.DbNumber);
            Assert.True(fix.HaveToFix());
            fix.DbNumber = "9.05.05";
            Assert.Equal("9.05.05", data.GetOptionFromEw1Opcjie("dbCurrNumber"));
            Assert.False(fix.HaveToFix());
        }

        [Fact]
        public void FixRunsUpdateAndMessagesFilesAndLogs()
        {
            SampleDatabase.WriteBesideProgram("LicenceConfig/DbUpdate.sql", "CREATE TABLE fix_table (id bigint)\nGO\nINSERT INTO fix_table VALUES (5)\nGO\n");
            SampleDatabase.WriteBesideProgram("layout/PL/messagesS.dpr", "DELETE FROM dbo.ew1_komunikaty WHERE klucz = 'fix_message'\nGO\n"
                + "INSERT INTO dbo.ew1_komunikaty (klucz, tekst) VALUES ('fix_message', 'Gotowe')\nGO\n");
            // The line count is taken before the run, so the check stays relative to lines left by
            // earlier runs.
            int lines = Log("errUpdate.log").Split('\n').Length;

            Assert.True(new DatabaseFix().FIX());

            Assert.Equal(5L, data.ExecuteScalar(CnnString.Get(), "SELECT id FROM fix_table"));
            Assert.Equal("Gotowe", MESSAGES.Message.Get("fix_message"));
            // A successful FIX adds exactly two lines to errUpdate.log.
            Assert.Equal(lines + 2, Log("errUpdate.log").Split('\n').Length);
        }

        [Fact]
        public void DyNamitDoWorkLogsElapsedSeconds()
        {
            SampleDatabase.WriteBesideProgram("LicenceConfig/dyn_do_work.sql", "UPDATE dbo.ew1_opcje SET wartosc = wartosc\nGO\n");
            Assert.True(new DatabaseFix().DyNamitDoWork());
            string last = Log("errDyn.log").TrimEnd('\n').Split('\n').Last();
            // The last line of errDyn.log must end with "==> " and a whole number, which may be
            // negative.
            Assert.Matches(@"==> -?\d+$", last);
        }

        [Fact]
        public void CreateForDbModuleRunsOnTheModuleConnection()
        {
            SampleDatabase.WriteBesideProgram("RENDATRO.sql", "CREATE TABLE module_table (id bigint)\nGO\nINSERT INTO module_table VALUES (7)\nGO\n");
            var fix = new DatabaseFix();
            // CreateForDbMOdule reads RENDATRO.sql from the program folder and runs it on the
            // "e2r" connection.
            Assert.True(fix.CreateForDbMOdule());
            Assert.False(fix.HasErrors, fix.ErrorList);
            Assert.Equal(7L, data.ExecuteScalar(CnnString.Get("e2r"), "SELECT id FROM module_table"));
            string message;
            // RunProc returns true when the statement fails. Querying module_table on the default
            // connection fails with a message naming the table, which shows the script did not
            // create it there.
            Assert.True(data.RunProc(CnnString.Get(), "SELECT id FROM module_table", out message));
            Assert.Contains("module_table", message);
        }
    }
}
