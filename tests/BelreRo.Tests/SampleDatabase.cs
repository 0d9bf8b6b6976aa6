/*
 * Builds the shared sample database once per run. It starts the server from BelreRo.Stubs on the
 * port named in the configured connection string, copies the sample creation script beside the
 * program and runs DatabaseFix.CreateSample. Two helpers write program files and run SQL that must
 * succeed.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using BelreRo.Stubs;

namespace BelreRo.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in at the address of the test configuration and creates the sample database once.
    /// </summary>
    internal static class SampleDatabase
    {
        private static readonly object sync = new object();
        private static DatabaseFix created;

        public static DatabaseFix Ensure()
        {
            // The lock and the cached DatabaseFix make every later caller reuse the first build
            // instead of starting another server.
            lock (sync)
            {
                if (created != null)
                    return created;

                string dataSource = new SqlConnectionStringBuilder(CnnString.Get()).DataSource;
                // The port is the text after the comma in the data source, so "host,1500" starts
                // on 1500. With no comma, IndexOf gives -1 and the whole data source is parsed.
                new SqlServerStandIn().Start(int.Parse(dataSource.Substring(dataSource.IndexOf(',') + 1)));

                // the program's files stand beside the program, here the test host
                WriteBesideProgram("LicenceConfig/RENDATRO_SAMPLE_DB.sql",
                    File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenceConfig", "RENDATRO_SAMPLE_DB.sql")));
                created = new DatabaseFix();
                created.CreateSample();
                return created;
            }
        }

        public static string WriteBesideProgram(string relativePath, string content)
        {
            // Paths are relative to Application.StartupPath, the test host's folder here, and any
            // missing directories are created first.
            string path = Path.Combine(Application.StartupPath, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        public static void Run(string sql)
        {
            string message;
            // RunProc returns true on failure, so Run turns every failure into an exception
            // carrying the server message.
            if (new DataAccess().RunProc(CnnString.Get(), sql, out message))
                throw new InvalidOperationException(message);
        }
    }
}
