/*
 * Brings a SQL Server database up to the schema this program expects and runs SQL scripts against
 * it. A DatabaseFix object holds an optional list box for progress lines and a HasErrors flag plus
 * ErrorList text. Each step adds to those whenever DataAccess reports a failure, and the run
 * carries on to the next step. The script runners read a file or a string, cut it into batches at
 * GO lines and send each batch on its own. The schema methods add missing columns and tables, and
 * drop and recreate views, a trigger, procedures and functions. HaveToFix compares the version
 * stored in the database options with dbCurrNumber, so a caller can decide whether to run the
 * upgrade.
 */
using System;
using System.IO;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Timers;
using System.Windows.Forms;
using System.Linq;

namespace BelreRo
{
   /// <summary>
   /// Keeps no connection of its own. Every method that reaches the database creates its own
   /// DataAccess and gets its connection text from CnnString. The only state carried between calls
   /// is the log box, the language, the version text and the error fields.
   /// </summary>
   public class DatabaseFix
    {
      
       /// <summary>
       /// Selects the layout subfolder whose messagesS.dpr FIX runs. The default "PL" gives
       /// layout\PL\messagesS.dpr under the startup folder.
       /// </summary>
       private string lang = "PL";
       /// <summary>
       /// Version text exposed read/write through DbProgramNumber1. HaveToFix compares against the
       /// constant dbCurrNumber, not against this field.
       /// </summary>
       string DbProgramNumber = "9.05.05";
       /// <summary>
       /// Target schema version. HaveToFix returns true while the stored option sorts below this
       /// text: stored "9.05.04" first differs at the last character, '4' against '5', so an
       /// upgrade is reported.
       /// </summary>
       private const string dbCurrNumber="9.05.05";
       /// <summary>
       /// Optional progress list. It may stay null, because AddToLB swallows every exception.
       /// </summary>
       private ListBox _Lb;
       public string DbProgramNumber1
       {
           get { return DbProgramNumber; }
           set { DbProgramNumber = value; }

       }
       /// <summary>
       /// Reads and writes the schema version kept in the database under the option key
       /// "dbCurrNumber". A fresh DataAccess is made on every get and set, so each access is a
       /// database round trip and nothing is cached.
       /// </summary>
       public string DbNumber
       {
           get
           {
               DataAccess d = new DataAccess();
               return d.GetOptionFromEw1Opcjie("dbCurrNumber");
           }
           set
           {
               DataAccess d = new DataAccess();
               d.SetOptionToEw1Opcjie("dbCurrNumber", value);
           }

       }
       public string Lang
        {
            get { return lang; }
            set { lang = value; }
        }
        

        /// <summary>
        /// Target of AddToLB. The Control constructor sets it by cast; the parameterless one leaves
        /// it null.
        /// </summary>
        public ListBox LogBox
        {
            get { return _Lb; }
            set { _Lb = value; }
        }

        /// <summary>
        /// Appends a line and selects it, so the list scrolls to the newest entry. Once the count
        /// passes 150, the whole list is emptied in the same call, right after the 151st line was
        /// added and selected. Any exception is swallowed, including the one from a null LogBox, so
        /// writing progress cannot interrupt an upgrade step.
        /// </summary>
        private void AddToLB(string text)
        {
            try
            {
                _Lb.Items.Add(text);
                _Lb.SelectedIndex = _Lb.Items.Count - 1;
                if (_Lb.Items.Count > 150)
                {
                    _Lb.Items.Clear();
                   
                }
            }
            catch
            {
                ;
            }
        }

        /// <summary>
        /// Set to true by every failing step. No method here sets it back to false; only a caller
        /// can reset it through HasErrors.
        /// </summary>
        bool _HasErrors = false;
        /// <summary>
        /// Accumulated error text, one "\n"-terminated entry per failure, usually the server
        /// message followed by the SQL that caused it. DyNamitDoWork and FIX write it to log files
        /// and empty it; the other methods here only append.
        /// </summary>
        public string ErrorList
        {
            get { return _ErrorList; }
            set { _ErrorList = value; }
        }
             string _ErrorList = "";
        public bool HasErrors
        {
            get { return _HasErrors; }
            set { _HasErrors = value; }
        }

        /// <summary>
        /// Leaves LogBox null, so progress lines are dropped silently by AddToLB.
        /// </summary>
        public DatabaseFix()
        {
        }
       /// <summary>
       /// Casts the control to ListBox. Passing any other control type throws InvalidCastException
       /// here.
       /// </summary>
       public DatabaseFix(Control listBox)
        {
            LogBox = (ListBox)listBox;
        }

        #region wersja ktp
        
        /// <summary>
        /// Changes the type of an existing column with ALTER TABLE ... ALTER COLUMN. For example
        /// ("rec_zlecenia","wystawil","bigint") sends " ALTER  TABLE rec_zlecenia ALTER COLUMN
        /// wystawil bigint". The table, column and type go into the text unquoted, so they must be
        /// plain identifiers and a valid type clause such as "float null". A true RunProc result is
        /// handled as a failure: its message goes to the log box, and to ErrorList under the
        /// sprawdz_kolumne label.
        /// </summary>
        private void fix_col_type(string local_Tabela, string local_kolumna, string local_typ, string  local_default)
        {
            string local_zap;
            string local_dopisek_TMP;
            local_zap =
                " ALTER  TABLE " +
                local_Tabela +
                " ALTER COLUMN  "
                + local_kolumna
                + " "
                + local_typ;

            local_dopisek_TMP = "";
                DataAccess data = new DataAccess();
            if (data.RunProc(CnnString.Get(), local_zap,out local_dopisek_TMP ) )
            {
                AddToLB(local_dopisek_TMP);
                HasErrors = true;
                ErrorList = ErrorList + " sprawdz_kolumne ERRORR " + local_dopisek_TMP + "   " + local_zap + "\n";
            }
        }
        /// <summary>
        /// Adds a column only when it is missing, then fills every existing row with a default. One
        /// batch looks up the table id in sysobjects and counts syscolumns rows with that name. If
        /// there are none, it runs ALTER TABLE ADD and selects 1; otherwise it selects 0. Example:
        /// ("ew1_towary","vat","varchar(20)","22") on a table without vat adds the column, then
        /// runs "update ew1_towary set vat = 22". A second call finds the column, gets 0 and
        /// changes nothing. local_typ may carry clauses after the type, such as "int DEFAULT 0 NOT
        /// NULL".
        /// </summary>
        public void sprawdz_kolumne(string local_Tabela, string local_kolumna, string local_typ, string local_default)
        {
            try
            {
                int local_dopsze;
                string local_dopisek;
                // The flag stays 0 unless the batch reports that it added the column, so a failed
                // or skipped add never leads to the update below.
                local_dopsze = 0;
                //zapytanie czy kolumna istnieje
                local_dopisek =
                    "declare @Temp_column  int"
                    + " set @Temp_column =(select id from sysobjects where name= '"
                    + local_Tabela
                    + "') if ( select count(*) from syscolumns where "
                    + " id= @Temp_column and name='"
                    + local_kolumna
                    + "') =0  begin "
                    + " ALTER  TABLE " + local_Tabela + " ADD "
                    + local_kolumna + " " + local_typ
                    + " select 1 End  Else  select 0 ";

                DataAccess data = new DataAccess();
                
                try
                {
                    // Convert.ToInt32 turns the scalar 1 or 0 into the flag, and a null scalar
                    // becomes 0. If this call throws, the error is recorded with the batch text
                    // and the flag stays 0.
                    local_dopsze = Convert.ToInt32(data.ExecuteScalar(CnnString.Get(), local_dopisek));
                }
                catch (Exception exc)
                {
                    HasErrors = true;
                    ErrorList = ErrorList + " sprawdz_kolumne ERRORR " + exc.Message + "   " + local_dopisek + "\n";
                }


                // Only a freshly added column is back-filled. The default is inserted as raw SQL
                // after "=", so text values need their own quotes, while numbers such as "0" or
                // "22" go in as they stand.
                if (local_dopsze == 1)
                {
                    local_dopisek =
                   " update " + local_Tabela + " set " + local_kolumna + " = " + local_default;
                    string localDopisek_TMP = "";
                    
                    if (data.RunProc(CnnString.Get(), local_dopisek, out localDopisek_TMP))
                    {
                        AddToLB(localDopisek_TMP);
                        HasErrors = true;
                        ErrorList = ErrorList + " sprawdz_kolumne ERRORR " + localDopisek_TMP + "   " + local_dopisek + "\n";
                    }

                }
            }
            catch (Exception exc)
            {
                // Reached by exceptions from outside the scalar call, such as one thrown by the
                // update's RunProc. It records only the message, without the SQL text.
                HasErrors = true;
                ErrorList = ErrorList + " sprawdz_kolumne ERRORR " + exc.Message + "\n";
            }
        }

        /// <summary>
        /// Runs LicenceConfig\dyn_do_work.sql and logs how long it took. Errors left from earlier
        /// steps are first written to errLogSql.log and cleared, so errDyn.log gets only this
        /// script's errors followed by the elapsed seconds. The seconds are appended with no
        /// separator: an ErrorList of "E\n" after a 12-second run is written as "E\n12". It returns
        /// true whatever failed, so callers read HasErrors to see failures.
        /// </summary>
        public bool DyNamitDoWork()
        {
            string filePath = Application.StartupPath + "\\LicenceConfig\\dyn_do_work.sql";
            WriteToTextLog(ErrorList);
            ErrorList = "";
            DateTime l_start = System.DateTime.Now;    
            readAndRunSql(filePath);
            // VB DateDiff with DateInterval.Second counts the seconds between the start time and
            // now. The resulting number is concatenated onto ErrorList as text.
            ErrorList = ErrorList + Microsoft.VisualBasic.DateAndTime.DateDiff(Microsoft.VisualBasic.DateInterval.Second,l_start, System.DateTime.Now,Microsoft.VisualBasic.FirstDayOfWeek.Sunday,Microsoft.VisualBasic.FirstWeekOfYear.Jan1);
            WriteToTextLogDyn(ErrorList);
            ErrorList = "";

            return true;
        }

        /// <summary>
        /// Runs two scripts in turn: LicenceConfig\DbUpdate.sql, then
        /// layout\&lt;Lang&gt;\messagesS.dpr, which is handled as ordinary GO-separated SQL. Around
        /// each script, pending errors go to errLogSql.log and the script's own errors go to
        /// errUpdate.log. ErrorList is emptied after each write, so the second script's entries do
        /// not repeat the first's. A missing file is only reported in the log box. It returns true
        /// regardless; HasErrors carries the outcome.
        /// </summary>
        public bool FIX()
        {
            string filePath = Application.StartupPath + "\\LicenceConfig\\DbUpdate.sql";
            WriteToTextLog(ErrorList);
            ErrorList = "";
            readAndRunSql(filePath);
            WriteToTextLogUpdate(ErrorList);
            ErrorList = "";
            //tlumaczenia aby nie zmieniac vlient files
            filePath = Application.StartupPath + "\\layout\\" + Lang + "\\messagesS.dpr";
            WriteToTextLog(ErrorList);
            ErrorList = "";
            readAndRunSql(filePath);
            WriteToTextLogUpdate(ErrorList);
            ErrorList = "";
            return true;
        }

        /// <summary>
        /// Runs LicenceConfig\RENDATRO_SAMPLE_DB.sql through readAndRunSql without writing or
        /// clearing ErrorList. Its errors stay in ErrorList and HasErrors for the caller, or for
        /// the next DyNamitDoWork or FIX call, which writes them to errLogSql.log first.
        /// </summary>
        public bool CreateSample()
        {
            string filePath = Application.StartupPath + "\\LicenceConfig\\RENDATRO_SAMPLE_DB.sql";
            readAndRunSql(filePath);
          
            return true;
        }

        /// <summary>
        /// Runs RENDATRO.sql from the startup folder itself, not from LicenceConfig. It goes
        /// through readAndRunSqlForDbModule, which uses the "e2r" connection, and its errors are
        /// left in ErrorList.
        /// </summary>
        public bool CreateForDbMOdule()
        {
            string filePath = Application.StartupPath + "\\RENDATRO.sql";
            readAndRunSqlForDbModule(filePath);

            return true;
        }


        /// <summary>
        /// Appends one line, "&lt;short date&gt; &lt;long time&gt; ==&gt; message", to
        /// logs\errLogSql.log under the startup folder, in the current culture's date and time
        /// formats. A failure to create the folder is swallowed, but an error opening or writing
        /// the file is not caught and reaches the caller. A message holding "\n" spreads over
        /// several lines of the file after the prefix.
        /// </summary>
        static void WriteToTextLog(string message)
        {
            try
            {
                // CreateDirectory does nothing when the folder already exists, which allows it to
                // run before every write.
                System.IO.Directory.CreateDirectory(Application.StartupPath + "\\logs");
            }
            catch
            {
            }
            // The true argument opens the file for appending, so earlier entries are kept. Close
            // releases the file before the next writer opens it.
            StreamWriter tw = new StreamWriter(Application.StartupPath + "\\logs\\errLogSql.log", true);
            string sYear = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + " ==> ";
            tw.WriteLine(sYear + message);
            tw.Flush();
            tw.Close();
        }
        /// <summary>
        /// Same line format as WriteToTextLog, written to logs\errUpdate.log instead. FIX uses it
        /// for the errors of each script it runs.
        /// </summary>
        static void WriteToTextLogUpdate(string message)
        {
            try
            {
                System.IO.Directory.CreateDirectory(Application.StartupPath + "\\logs");
            }
            catch
            {
            }
            StreamWriter tw = new StreamWriter(Application.StartupPath + "\\logs\\errUpdate.log", true);
            string sYear = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + " ==> ";
            tw.WriteLine(sYear + message);
            tw.Flush();
            tw.Close();
        }

        /// <summary>
        /// Same line format again, written to logs\errDyn.log. DyNamitDoWork is its only caller
        /// here.
        /// </summary>
        static void WriteToTextLogDyn(string message)
        {
            try
            {
                System.IO.Directory.CreateDirectory(Application.StartupPath + "\\logs");
            }
            catch
            {
            }
            StreamWriter tw = new StreamWriter(Application.StartupPath + "\\logs\\errDyn.log", true);
            string sYear = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + " ==> ";
            tw.WriteLine(sYear + message);
            tw.Flush();
            tw.Close();
        }

        /// <summary>
        /// Drops full-line "--" comments and blank lines. The text is split on Environment.NewLine
        /// with empty entries removed; each line that does not start exactly with "--" is kept, and
        /// a newline is added after each kept line. Example: "SELECT 1\r\n\r\n-- note\r\n  --
        /// indented" gives "SELECT 1\r\n  -- indented\r\n". An indented comment or a "--" after
        /// code stays in the text, where SQL Server treats it as a comment. Text with bare "\n"
        /// line ends is not split where NewLine is "\r\n".
        /// </summary>
        string removeComments(string sql)
        {
            string[] Splitter =
              {
                    System.Environment.NewLine
                };

            string[] lineContents = sql.Split(Splitter, StringSplitOptions.RemoveEmptyEntries);
            string returnStr = "";
            foreach (string line in lineContents)
            {
                if (!line.StartsWith("--"))
                {
                    returnStr = returnStr + line + System.Environment.NewLine;
                }
            }
            return returnStr;
        }

        /// <summary>
        /// Reads the whole file, cuts it into batches and runs them one by one on the default
        /// connection, carrying on after failures. A missing file only produces a log-box line and
        /// leaves HasErrors untouched. Each batch is trimmed and stripped of comment lines, and a
        /// batch that ends up empty is skipped. The log box shows the raw piece, not the executed
        /// text. Failures carrying error number 2601, 2627 or 2714 are passed over; any other
        /// number is logged with its message and sets HasErrors.
        /// </summary>
        public void readAndRunSql(string filepath)
        {
            if (!File.Exists(filepath))
            {
                AddToLB("No Update File :" + filepath);
            }
            else
            {
                string fileContents = "";
                using (System.IO.StreamReader sw = new System.IO.StreamReader(filepath))
                {
                    fileContents = sw.ReadToEnd();
                }
                // SQL Server does not accept GO itself, and statements such as CREATE VIEW or
                // CREATE PROCEDURE must open their own batch, hence the cut. The split happens at
                // every uppercase "GO" directly followed by a newline, wherever it occurs. A
                // lowercase "go", or a last GO without a trailing newline, stays inside the batch
                // text. Example: "CREATE TABLE t(a int)\r\nGO\r\nINSERT t VALUES(1)\r\nGO\r\n"
                // yields two batches, because the empty remainder is removed.
                string[] Splitter =
                 {
                    "GO"+System.Environment.NewLine
                };

                string[] commands = fileContents.Split(Splitter, StringSplitOptions.RemoveEmptyEntries);


                DataAccess da = new DataAccess();
                string localDopisek_TMP = "";
                string localNumber = "";
                foreach (string s in commands)
                {
                    // Trimming first matters because removeComments does not trim lines itself:
                    // without it, a batch starting with spaces and a "--" line would keep that
                    // comment.
                    string sLine = s.Trim();
                    sLine = removeComments(sLine);
                    // A batch made only of comments and whitespace becomes empty here and is never
                    // sent.
                    if (sLine != "")
                    {
                            AddToLB(s);
                            // This overload also returns the server error number in localNumber. A
                            // true result is handled as a failed batch.
                            if (da.RunProc(CnnString.Get(), sLine, out localDopisek_TMP, out localNumber))
                            {
                                // Failures with these three numbers leave HasErrors, ErrorList and
                                // the log box untouched.
                                if (localNumber == "2601" || localNumber == "2627" || localNumber == "2714")
                                { 
                                
                                }
                                else
                                {
                                    AddToLB(localNumber + "     " + localDopisek_TMP);
                                    HasErrors = true;
                                    ErrorList = ErrorList + localNumber + "     " + localDopisek_TMP + "\n";
                                }
                            }

                    
                    }
                }
            }

        }

        /// <summary>
        /// Same batching, comment stripping and ignored error numbers as readAndRunSql. The
        /// difference is the connection: every batch runs on the one CnnString.Get("e2r") returns,
        /// not the default. The log box gets only the error message, and ErrorList entries put two
        /// spaces between number and message.
        /// </summary>
        void readAndRunSqlForDbModule(string filepath)
        {
            if (!File.Exists(filepath))
            {
                AddToLB("No Update File :" + filepath);
            }
            else
            {
            string fileContents = "";
            using (System.IO.StreamReader sw = new System.IO.StreamReader(filepath))
            {
                fileContents = sw.ReadToEnd();
            }
            string[] Splitter =
                 {
                    "GO"+System.Environment.NewLine
                };

            string[] commands = fileContents.Split(Splitter, StringSplitOptions.RemoveEmptyEntries);


            DataAccess da = new DataAccess();
            string localDopisek_TMP = "";
            string localNumber = "";
            foreach (string s in commands)
            {
                string sLine = s.Trim();
                sLine = removeComments(sLine);
                if (sLine != "")
                {
                    AddToLB(s);
                    if (da.RunProc(CnnString.Get("e2r"), sLine, out localDopisek_TMP, out localNumber))
                    {
                        if (localNumber == "2601" || localNumber == "2627" || localNumber == "2714")
                        {
 
                        }
                        else
                        {
                            AddToLB(localDopisek_TMP);
                            HasErrors = true;
                            ErrorList = ErrorList + localNumber + "  " + localDopisek_TMP + "\n";
                        }
                    }


                }
            }
            }
        }

        /// <summary>
        /// Runs SQL text already in memory on the default connection, with the same GO splitting
        /// and comment stripping as the file runners. Unlike them it ignores no error number: every
        /// failed batch sets HasErrors and adds "number   message" to ErrorList. Empty input yields
        /// no batches and does nothing.
        /// </summary>
        public void readAndRunSqlFromStringWithGO(string fileContents)
        {
            string[] Splitter =
                 {
                    "GO"+System.Environment.NewLine
                };

            string[] commands = fileContents.Split(Splitter, StringSplitOptions.RemoveEmptyEntries);


            DataAccess da = new DataAccess();
            string localDopisek_TMP = "";
            string localNumber = "";
            foreach (string s in commands)
            {
                string sLine = s.Trim();
                sLine = removeComments(sLine);
                if (sLine != "")
                {
                    AddToLB(s);
                    if (da.RunProc(CnnString.Get(), sLine, out localDopisek_TMP, out localNumber))
                    {
                        AddToLB(localDopisek_TMP);
                        HasErrors = true;
                        ErrorList = ErrorList + localNumber + "   " + localDopisek_TMP + "\n";
                    }
                   
                }
            }
        }

        /// <summary>
        /// Brings existing tables up to the expected column set with sprawdz_kolumne, then changes
        /// selected types with fix_col_type. sprawdz_kolumne acts only on a missing column, so a
        /// repeated entry does nothing. A later entry naming another type for a column that already
        /// exists does nothing either: pole_etykieta_1 added as int stays int even though
        /// varchar(350) appears further on. Only fix_col_type alters a type. Views and procedures
        /// further down read columns added here, so this has to run before them.
        /// </summary>
        void FixFields()
        {
            sprawdz_kolumne("ew1_kontrahenci", "dostawca", "bit", "0");
            sprawdz_kolumne("ew1_kontrahenci", "klijent", "bit", "0");
            sprawdz_kolumne("ew1_kontrahenci", "NIP", "varchar(30)", "0");
            sprawdz_kolumne("ew1_towary", "kod_tow_ean", "varchar(13)", "0");
            sprawdz_kolumne("ew1_towary", "kod_tow_ean", "varchar(13)", "0");
            sprawdz_kolumne("ew1_wazenia", "kod_serii", "varchar(64)", "0");
            sprawdz_kolumne("ew1_trans_wystapienie", "spec", "int", "0");
            sprawdz_kolumne("ew1_wazenia", "id_prac", "int", "0");
            sprawdz_kolumne("ew1_op", "id_brygada", "int", "0");
            sprawdz_kolumne("ew1_op", "kod_dodatk", "varchar(500)", "0");
            sprawdz_kolumne("ew1_towary", "surowiec", "bit", "1");
            sprawdz_kolumne("ew1_towary", "towar", "bit", "1");
            sprawdz_kolumne("ew1_trans_wystapienie", "printed", "integer", "0");
            sprawdz_kolumne("ew1_towary", "ubytek", "real", "0");
            sprawdz_kolumne("ew1_towary", "cena", "real", "0");
            sprawdz_kolumne("ew1_towary", "cena2", "real", "0");
            sprawdz_kolumne("ew1_wazenia", "cena_dnia", "real", "0");
            sprawdz_kolumne("ew1_wazenia", "cena_dnia2", "real", "0");
            sprawdz_kolumne("ew1_wazenia", "rabat_kwotowo", "real", "0");
            sprawdz_kolumne("ew1_trans_wystapienie", "ready_to_export", "int", "0");
            sprawdz_kolumne("ew1_kontrahenci", "rabat", "real", "0");
            sprawdz_kolumne("ew1_kontrahenci", "rabat_kwotowo", "bit", "0");
            sprawdz_kolumne("ew1_wazenia", "pole_cbs", "varchar(50)", "0");
            sprawdz_kolumne("ew1_wazenia", "platforma_nr", "int", "1");
            sprawdz_kolumne("ew1_wazenia", "nr_kolczyk", "varchar(50)", "1");
            sprawdz_kolumne("ew1_wazenia", "receptura_kod", "varchar(50)", "1");
            sprawdz_kolumne("ew1_wazenia", "receptura_seria", "varchar(50)", "1");
            sprawdz_kolumne("ew1_wazenia", "temperatura", "real", "0");
            sprawdz_kolumne("ew1_kontrahenci", "kod_etykiety", "varchar(50)", "0");
            sprawdz_kolumne("ew1_kontrahenci", "impSymfonia", "varchar(1500)", "1");
            sprawdz_kolumne("ew1_kontrahenci", "impSubiekt", "varchar(1500)", "1");
            sprawdz_kolumne("ew1_kontrahenci", "zlecenie", "varchar(50)", "0");
            sprawdz_kolumne("ew1_kontrahenci", "zlecenie_licznik", "int", "0");
            sprawdz_kolumne("ew1_towary", "gtin", "varchar(50)", "1");
            sprawdz_kolumne("ew1_towary", "vat", "varchar(20)", "22");
            sprawdz_kolumne("ew1_towary", "kod_export", "varchar(50)", "0");
            sprawdz_kolumne("ew1_towary", "temperatura", "varchar(50)", "0");
            sprawdz_kolumne("ew1_trans_wystapienie", "licznik_palet", "int", "0");
            sprawdz_kolumne("ew1_trans_wystapienie", "sumamas", "float", "0");
            sprawdz_kolumne("ew1_towary", "czy_wazenia_zewn", "int", "0");
            sprawdz_kolumne("ew1_towary", "czy_wazenia_zewn", "int", "0");
            sprawdz_kolumne("ew1_towary", "min", "float", "0");
            sprawdz_kolumne("ew1_towary", "max", "float", "0");
            sprawdz_kolumne("ew1_towary", "data_przydatnosci", "int", "0");
            sprawdz_kolumne("ew1_towary", "etykieta_aktywna", "bit", "0");
            sprawdz_kolumne("ew1_towary", "plik_etykiety", "varchar(50)", "0");
            sprawdz_kolumne("ew1_wazenia", "towar_min", "float", "0");
            sprawdz_kolumne("ew1_wazenia", "towar_max", "float", "0");
            sprawdz_kolumne("ew1_wazenia", "id_brygada", "int", "0");
            sprawdz_kolumne("ew1_towary", "czy_na_palecie", "int", "1");
            sprawdz_kolumne("ew1_towary", "czy_wydruk_przywieszki", "int", "1");
            sprawdz_kolumne("ew1_towary", "kod_kontrahenta", "varchar(50)", "0");
            sprawdz_kolumne("ew1_towary", "pole_etykieta_1", "int", "1");
            sprawdz_kolumne("ew1_towary", "pole_etykieta_2", "int", "1");
            sprawdz_kolumne("ew1_towary", "pole_etykieta_3", "int", "1");
            sprawdz_kolumne("ew1_towary", "pole_etykieta_4", "int", "1");
            sprawdz_kolumne("ew1_towary", "pole_etykieta_5", "int", "1");
            sprawdz_kolumne("ew1_towary", "pole_etykieta_6", "int", "1");
            sprawdz_kolumne("ew1_towary", "max", "float", "1");
            sprawdz_kolumne("ew1_towary", "min", "float", "1");
            sprawdz_kolumne("ew1_towary", "tara", "float", "1");
            sprawdz_kolumne("ew1_towary", "temperatura", "float", "1");
            sprawdz_kolumne("ew1_towary", "grupa", "int", "1");
            sprawdz_kolumne("ew1_towary", "opcja", "int", "1");
            sprawdz_kolumne("ew1_wazenia", "nr_kolejny_w_trans", "int", "0");
            sprawdz_kolumne("ew1_zadania", "nr_programu", "int", "1");
            sprawdz_kolumne("ew1_opakowania", "paleta", "int", "0");
            sprawdz_kolumne("ew1_trans_wystapienie", "id_zlecenie", "int", "0");
            sprawdz_kolumne("ew1_wazenia", "tara", "real", "0");
            sprawdz_kolumne("ew1_towary", "svz_u_klasajakoc", "varchar(50)", "0");
            sprawdz_kolumne("ew1_towary", "svz_u_rodzajkont", "varchar(50)", "0");
            sprawdz_kolumne("ew1_zlecenie", "status", "int", "0");
            sprawdz_kolumne("ew1_zlecenie", "brygada", "int", "0");
            sprawdz_kolumne("ew1_zlecenie", "data_wyst", "datetime", "0");
            sprawdz_kolumne("ew1_zlecenie", "data_zakonczenia", "datetime", "0");
            sprawdz_kolumne("ew1_zlecenie", "nazwa_zlecenia", "varchar(100)", "0");
            sprawdz_kolumne("ew1_zlecenie", "uwagi", "varchar(500)", "0");
            sprawdz_kolumne("ew1_zlecenie", "wystawiajacy", "varchar(100)", "0");
            // The type text carries DEFAULT 0 NOT NULL, so SQL Server fills existing rows with 0
            // while adding the column. The back-fill update then sets the same value again.
            sprawdz_kolumne("ew1_zlecenie", "licznik_wazen", "int DEFAULT 0 NOT NULL", "0");
            sprawdz_kolumne("ew1_zlecenie", "PartiaNr", "varchar(100)", "0");
            sprawdz_kolumne("ew1_zlecenie_szcz", "ilosc", "float", "0");
            sprawdz_kolumne("ew1_zlecenie_szcz", "temperatura", "float", "0");
            sprawdz_kolumne("ew1_zlecenie_szcz", "porcja", "float", "0");
            sprawdz_kolumne("ew1_zlecenie_szcz", "cena", "float", "0");
            sprawdz_kolumne("ew1_zlecenie_szcz", "licznik_wazen", "int DEFAULT 0 NOT NULL", "0");
            sprawdz_kolumne("ew1_zlecenie_szcz", "PartiaNr", "varchar(100)", "0");
            sprawdz_kolumne("ew1_zlecenie", "id_wagowy", "bigint", "0");
            sprawdz_kolumne("ew1_zlecenie", "zerowano", "bigint", "0");
            sprawdz_kolumne("ew1_towary", "out_zgrubne", "int", "1");
            sprawdz_kolumne("ew1_towary", "out_precyzyjne", "int", "1");
            sprawdz_kolumne("ew1_towary", "min_zgrubne", "float", "1");
            sprawdz_kolumne("ew1_towary", "max_precyzyjne", "float", "1");
            sprawdz_kolumne("ew1_towary", "tara_precyzja", "float", "1");
            // The leading space in " 0" does no harm, since the default is placed after "=" in the
            // update text.
            sprawdz_kolumne("mags_articles", "seria", "varchar(200)", " 0");
            sprawdz_kolumne("mags_articles", "data_prz", "DateTime", " 0");
            sprawdz_kolumne("ew1_wazenia", "data_prz", "DateTime", " 0");
            sprawdz_kolumne("ew1_trans_wystapienie", "opis", "varchar(500)", "0");

            sprawdz_kolumne("ew1_kontrahenci", "dostawca", "bit", "0");
            sprawdz_kolumne("ew1_kontrahenci", "klijent", "bit", "0");
            sprawdz_kolumne("ew1_kontrahenci", "NIP", "varchar(30)", "0");
            sprawdz_kolumne("ew1_towary", "kod_tow_ean", "varchar(13)", "0");
            sprawdz_kolumne("ew1_towary", "kod_tow_ean", "varchar(13)", "0");
            sprawdz_kolumne("ew1_wazenia", "kod_serii", "varchar(64)", "0");
            sprawdz_kolumne("ew1_trans_wystapienie", "spec", "int", "0");
            sprawdz_kolumne("ew1_wazenia", "id_prac", "int", "0");
            sprawdz_kolumne("ew1_op", "id_brygada", "int", "0");
            sprawdz_kolumne("ew1_op", "kod_dodatk", "varchar(500)", "0");
            sprawdz_kolumne("ew1_towary", "surowiec", "bit", "1");
            sprawdz_kolumne("ew1_towary", "towar", "bit", "1");
            sprawdz_kolumne("ew1_trans_wystapienie", "printed", "integer", "0");
            sprawdz_kolumne("ew1_towary", "ubytek", "real", "0");
            sprawdz_kolumne("ew1_towary", "cena", "real", "0");
            sprawdz_kolumne("ew1_towary", "cena2", "real", "0");
            sprawdz_kolumne("ew1_wazenia", "cena_dnia", "real", "0");
            sprawdz_kolumne("ew1_wazenia", "cena_dnia2", "real", "0");
            sprawdz_kolumne("ew1_wazenia", "rabat_kwotowo", "real", "0");
            sprawdz_kolumne("ew1_trans_wystapienie", "ready_to_export", "int", "0");
            sprawdz_kolumne("ew1_kontrahenci", "rabat", "real", "0");
            sprawdz_kolumne("ew1_kontrahenci", "rabat_kwotowo", "bit", "0");
            sprawdz_kolumne("ew1_wazenia", "pole_cbs", "varchar(50)", "0");
            sprawdz_kolumne("ew1_wazenia", "platforma_nr", "int", "1");
            sprawdz_kolumne("ew1_wazenia", "masa_z_reki", "int", "0");
            sprawdz_kolumne("ew1_wazenia", "zlecenie_rec_id", "bigint", "0");
            sprawdz_kolumne("ew1_wazenia", "nr_kolczyk", "varchar(50)", "1");
            sprawdz_kolumne("ew1_wazenia", "receptura_kod", "varchar(50)", "1");
            sprawdz_kolumne("ew1_wazenia", "receptura_seria", "varchar(50)", "1");
            sprawdz_kolumne("ew1_wazenia", "temperatura", "real", "0");
            sprawdz_kolumne("ew1_kontrahenci", "kod_etykiety", "varchar(50)", "0");
            sprawdz_kolumne("ew1_kontrahenci", "impSubiekt", "varchar(500)", "1");
            sprawdz_kolumne("ew1_kontrahenci", "impSub", "varchar(500)", "1");
            sprawdz_kolumne("ew1_kontrahenci", "archiwalny", "bit", "0");
            sprawdz_kolumne("ew1_kontrahenci", "zlecenie", "varchar(50)", "0");
            sprawdz_kolumne("ew1_kontrahenci", "zlecenie_licznik", "int", "0");
            sprawdz_kolumne("ew1_towary", "gtin", "varchar(50)", "1");
            sprawdz_kolumne("ew1_towary", "vat", "varchar(20)", "22");
            sprawdz_kolumne("ew1_towary", "kod_export", "varchar(50)", "0");
            sprawdz_kolumne("ew1_towary", "temperatura", "varchar(50)", "0");
            sprawdz_kolumne("ew1_trans_wystapienie", "licznik_palet", "int", "0");
            sprawdz_kolumne("ew1_trans_wystapienie", "sumamas", "float", "");
            sprawdz_kolumne("ew1_towary", "czy_wazenia_zewn", "int", "0");
            sprawdz_kolumne("ew1_towary", "czy_wazenia_zewn", "int", "0");
            sprawdz_kolumne("ew1_towary", "min", "float", "0");
            sprawdz_kolumne("ew1_towary", "max", "float", "0");
            sprawdz_kolumne("ew1_towary", "data_przydatnosci", "int", "0");
            sprawdz_kolumne("ew1_towary", "etykieta_aktywna", "bit", "0");
            sprawdz_kolumne("ew1_towary", "plik_etykiety", "varchar(50)", "0");
            sprawdz_kolumne("ew1_wazenia", "towar_min", "float", "0");
            sprawdz_kolumne("ew1_wazenia", "towar_max", "float", "0");
            sprawdz_kolumne("ew1_wazenia", "id_brygada", "int", "0");
            sprawdz_kolumne("ew1_towary", "czy_na_palecie", "int", "1");
            sprawdz_kolumne("ew1_towary", "czy_na_palecie", "int", "1");
            sprawdz_kolumne("ew1_towary", "czy_wydruk_przywieszki", "int", "1");
            sprawdz_kolumne("ew1_towary", "kod_kontrahenta", "varchar(50)", "0");
            sprawdz_kolumne("ew1_towary", "pole_etykieta_1", "varchar(350)", "1");
            sprawdz_kolumne("ew1_towary", "pole_etykieta_2", "varchar(350)", "1");
            sprawdz_kolumne("ew1_towary", "pole_etykieta_3", "varchar(350)", "1");
            sprawdz_kolumne("ew1_towary", "pole_etykieta_4", "varchar(350)", "1");
            sprawdz_kolumne("ew1_towary", "pole_etykieta_5", " varchar(350)", "");
            sprawdz_kolumne("ew1_towary", "pole_etykieta_6", " varchar(350)", "");
            sprawdz_kolumne("ew1_towary", "max", "float", "1");
            sprawdz_kolumne("ew1_towary", "min", "float", "1");
            sprawdz_kolumne("ew1_towary", "tara", "float", "1");
            sprawdz_kolumne("ew1_towary", "temperatura", "float", "1");
            sprawdz_kolumne("ew1_towary", "grupa", "int", "1");
            sprawdz_kolumne("ew1_towary", "opcja", "int", "1");
            sprawdz_kolumne("ew1_towary", "archiwalny", "bit", "0");
            sprawdz_kolumne("ew1_wazenia", "nr_kolejny_w_trans", "int", "0");
            sprawdz_kolumne("ew1_zadania", "nr_programu", "int", "1");
            sprawdz_kolumne("ew1_opakowania", "paleta", "int", "0");
            sprawdz_kolumne("ew1_trans_wystapienie", "id_zlecenie", "int", "0");
            sprawdz_kolumne("ew1_wazenia", "tara", "real", "0");
            sprawdz_kolumne("ew1_towary", "svz_u_klasajakoc", "varchar(50)", "0");
            sprawdz_kolumne("ew1_towary", "svz_u_rodzajkont", "varchar(50)", "0");
            sprawdz_kolumne("ew1_zlecenie", "status", "int", "0");
            sprawdz_kolumne("ew1_zlecenie", "brygada", "int", "0");
            sprawdz_kolumne("ew1_zlecenie", "data_wyst", "datetime", "0");
            sprawdz_kolumne("ew1_zlecenie", "data_zakonczenia", "datetime", "0");
            sprawdz_kolumne("ew1_zlecenie", "nazwa_zlecenia", "varchar(100)", "0");
            sprawdz_kolumne("ew1_zlecenie", "uwagi", "varchar(500)", "0");
            sprawdz_kolumne("ew1_zlecenie", "wystawiajacy", "varchar(100)", "0");
            sprawdz_kolumne("ew1_zlecenie", "licznik_wazen", "int DEFAULT 0 NOT NULL", "0");
            sprawdz_kolumne("ew1_zlecenie", "licznik_wazen", "int DEFAULT 0 NOT NULL", "0");
            sprawdz_kolumne("ew1_zlecenie", "PartiaNr", "varchar(100)", "0");
            sprawdz_kolumne("ew1_zlecenie_szcz", "ilosc", "float", "0");
            sprawdz_kolumne("ew1_zlecenie_szcz", "temperatura", "float", "0");
            sprawdz_kolumne("ew1_zlecenie_szcz", "porcja", "float", "0");
            sprawdz_kolumne("ew1_zlecenie_szcz", "cena", "float", "0");
            sprawdz_kolumne("ew1_zlecenie_szcz", "licznik_wazen", "int DEFAULT 0 NOT NULL", "0");
            sprawdz_kolumne("ew1_zlecenie", "id_wagowy", "bigint", "0");
            sprawdz_kolumne("ew1_zlecenie", "modul", "int", "0");
            sprawdz_kolumne("ew1_towary", "guid", "varchar(500)", "0");
            sprawdz_kolumne("ew1_towary", "impSub", "varchar(500)", "0");
            sprawdz_kolumne("ew1_towary", "out_zgrubne", "int", "0");
            sprawdz_kolumne("ew1_towary", "out_precyzyjne", "int", "0");
            sprawdz_kolumne("ew1_towary", "max_precyzyjne", "float", "0");
            sprawdz_kolumne("ew1_towary", "tara_precyzja", "float", "0");
            sprawdz_kolumne("ew1_towary", "PartiaNr", "varchar(500)", "0");
            sprawdz_kolumne("ew1_kontrahenci", "guid", "varchar(500)", "0");
            sprawdz_kolumne("ew1_kontrahenci", "grupa", "int", "0");
            sprawdz_kolumne("ew1_kontrahenci", "kod_exp", "varchar(50)", "0");
            sprawdz_kolumne("ew1_kontrahenci", "NAZWA", "varchar(530)", "0");
            sprawdz_kolumne("ew1_towary", "pytac_o_sztuki_na_wadze", "int", "0");
            sprawdz_kolumne("ew1_kontrahenci", "adres", "varchar(530)", "0");
            sprawdz_kolumne("ew1_kontrahenci", "kod", "varchar(530)", "0");
            sprawdz_kolumne("ew1_kontrahenci", "miejscowosc", "varchar(530)", "0");
            //ubojnia
            sprawdz_kolumne("ew1_wazenia", "data_przyjecia_wydania", "datetime", "0");
            sprawdz_kolumne("ew1_wazenia", "liczba_zaworow", "int", "0");
            sprawdz_kolumne("ew1_wazenia", "masa_do_zadozowania", "float", "0");
            sprawdz_kolumne("ew1_wazenia", "uboj_klasyfikacja", "varchar(50)", "0");
            sprawdz_kolumne("ew1_wazenia", "uboj_otluszczenie", "varchar(50)", "0");
            sprawdz_kolumne("ew1_wazenia", "uboj_klasa", "varchar(50)", "0");
            sprawdz_kolumne("ew1_wazenia", "uboj_tatuaz", "varchar(50)", "0");
            sprawdz_kolumne("ew1_wazenia", "uboj_skup_id_kontrah", "bigint", "0");
            sprawdz_kolumne("ew1_trans_wystapienie", "id_trans_wyst_Fk", "bigint", "0");
            sprawdz_kolumne("ew1_wazenia", "zlecenie_rec_id", "bigint", "0");
            sprawdz_kolumne("ew1_wazenia", "zlecenie_rec_szczegoly_id", "bigint", "0");
            // If NAZWA already existed with a narrower type, sprawdz_kolumne above left it alone.
            // This ALTER COLUMN widens it to varchar(530) and keeps the stored names.
            fix_col_type("ew1_kontrahenci", "NAZWA", "varchar(530)", "0");
            fix_col_type("ew1_kontrahenci", "skod", "varchar(500)", "0");
            #region REC
            // FixTables creates these rec_zlecenia columns as varchar(50). ALTER COLUMN converts
            // the stored text to bigint, so a value that is not a whole number makes the statement
            // fail, and the column keeps its old type while the error is logged.
            fix_col_type("rec_zlecenia", "wystawil", "bigint", "0");
            fix_col_type("rec_zlecenia", "wykonal", "bigint", "0");
            fix_col_type("rec_zlecenia", "zatwierdzil", "bigint", "0");
            fix_col_type("rec_szczegoly_zlecenia", "id", "bigint", "0");
            sprawdz_kolumne("rec_szczegoly_zlecenia", "pominieto_skanowanie", "int", "0");
            // FixTables creates these two columns as NOT NULL with a default of 0. These calls
            // send ALTER COLUMN with "float null" and "int null" for them.
            fix_col_type("ew1_zlecenie_szcz", "tmp_ilosc", "float null", "0");
            fix_col_type("ew1_zlecenie_szcz", "licznik_wazen", "int null", "0");
            sprawdz_kolumne("ew1_zlecenie_szcz", "partia", "varchar(530)", "0");
            sprawdz_kolumne("rec_receptury", "Id_towar_wynik", "int", "0");
            sprawdz_kolumne("rec_receptury", "poprawna", "bit", "0");
            sprawdz_kolumne("rec_skladniki_receptury", "poprawna", "bit", "0");
            sprawdz_kolumne("rec_zlecenia", "modyfikowal", "int", "0");
            sprawdz_kolumne("rec_zlecenia", "ilosc_oczekiwana", "float", "0");
            sprawdz_kolumne("rec_zlecenia", "urz_procesowe", "varchar(100)", "0");
            sprawdz_kolumne("rec_zlecenia", "urz_pomocnicze", "varchar(100)", "0");
            sprawdz_kolumne("rec_zlecenia", "nr_szarzy", "varchar(500)", "0");
            sprawdz_kolumne("rec_zlecenia", "opeartorProcesu", "varchar(100)", "0");
            sprawdz_kolumne("rec_zlecenia", "o1", "varchar(100)", "0");
            sprawdz_kolumne("rec_zlecenia", "o2", "varchar(100)", "0");
            sprawdz_kolumne("rec_zlecenia", "o3", "varchar(100)", "0");
            sprawdz_kolumne("rec_zlecenia", "o4", "varchar(100)", "0");
            sprawdz_kolumne("rec_zlecenia", "modyfikowal", "int", "0");
            sprawdz_kolumne("rec_zlecenia", "modyfikowal", "int", "0");
            sprawdz_kolumne("rec_zlecenia", "modyfikowal", "int", "0");
            sprawdz_kolumne("rec_zlecenia", "Id_towar_wynik", "int", "0");
            sprawdz_kolumne("rec_zlecenia", "data_modyfikacji", "datetime", "0");
            sprawdz_kolumne("rec_szczegoly_zlecenia", "pominieto_skanowanie", "bit", "0");
            sprawdz_kolumne("rec_szczegoly_zlecenia", "masa_z_reki", "bit", "0");
            sprawdz_kolumne("ew1_wazenia", "masa_z_reki", "bit", "0");
            #endregion

            // This closing group repeats earlier entries. On a database that has run the lines
            // above it changes nothing, and it only adds columns that are still missing.
            sprawdz_kolumne("ew1_towary", "vat", "varchar(20)", "1");
            sprawdz_kolumne("ew1_towary", "guid", "varchar(500)", "1");
            sprawdz_kolumne("ew1_towary", "out_zgrubne", "int", "1");
            sprawdz_kolumne("ew1_towary", "out_precyzyjne", "int", "1");
            sprawdz_kolumne("ew1_towary", "min_zgrubne", "float", "1");
            sprawdz_kolumne("ew1_towary", "max_precyzyjne", "float", "1");
            sprawdz_kolumne("ew1_towary", "tara_precyzja", "float", "1");
            sprawdz_kolumne("ew1_towary", "PartiaNr", "varchar(100)", "1");
            sprawdz_kolumne("ew1_trans_wystapienie", "opis", "varchar(500)", "0");
            sprawdz_kolumne("ew1_trans_wystapienie", "id_trans_wyst_Fk", "bigint", "0");

            sprawdz_kolumne("ew1_wazenia", "data_prz", "datetime", "0");
            sprawdz_kolumne("ew1_wazenia", "data_przyjecia_wydania", "datetime", "0");

            //ubojnia
            sprawdz_kolumne("ew1_wazenia", "uboj_klasyfikacja", "varchar(50)", "0");
            sprawdz_kolumne("ew1_wazenia", "uboj_otluszczenie", "varchar(50)", "0");
            sprawdz_kolumne("ew1_wazenia", "uboj_klasa", "varchar(50)", "0");
            sprawdz_kolumne("ew1_wazenia", "uboj_tatuaz", "varchar(50)", "0");
            sprawdz_kolumne("ew1_wazenia", "uboj_skup_id_kontrah", "bigint", "0");
            sprawdz_kolumne("ew1_wazenia", "zlecenie_rec_id", "bigint", "0");
            sprawdz_kolumne("ew1_wazenia", "zlecenie_rec_szczegoly_id", "bigint", "0");
            sprawdz_kolumne("ew1_wazenia", "masa_z_reki", "bit", "0");

            sprawdz_kolumne("ew1_zlecenie", "uwagi", "varchar(500)", "0");
            sprawdz_kolumne("ew1_zlecenie", "PartiaNr", "varchar(500)", "0");
            sprawdz_kolumne("ew1_zlecenie", "zerowano", "bigint", "0");

            sprawdz_kolumne("ew1_zlecenie_szcz", "PartiaNr", "varchar(500)", "0");
        }

        #region  TWORZENIE VIEWS

        /// <summary>
        /// Recreates three reporting views over kontrole, wazenia, wagi, users and towary. Each
        /// goes through FixView, which drops any existing view of that name before creating it.
        /// </summary>
        public void FixViewsKtp()
        {
            string local_sql;
            // CPK1 is (qn + T1 - srednia)/(3·odch_st), CPK2 is (srednia - qn + T1)/(3·odch_st),
            // and the CASE returns the smaller of the two. Example: qn 500, T1 15, srednia 505,
            // odch_st 2 gives CPK1 10/6 ≈ 1.67, CPK2 20/6 ≈ 3.33, so CPK ≈ 1.67. In the same
            // example cp is 2·T1/(6·odch_st) = 30/12 = 2.5. DGT and GGT are qn - T1 and qn + T1.
            // WHERE odch_st <> 0 keeps every division away from zero. statusString maps the first
            // three characters of status to a label, with 'NEGATYWNY' for any code not listed.
            local_sql =
@"CREATE VIEW [dbo].[V_RAP_STAB_PROCESU]
AS
SELECT     dbo.wagi.nazwa AS Waga, dbo.kontrole.Numer, dbo.kontrole.strnumer, dbo.kontrole.datagodzst, dbo.kontrole.jednostka,dbo.kontrole.run, dbo.kontrole.liczba_pomiarow, 
                      dbo.kontrole.suma_pomiarow, dbo.kontrole.odch_st, dbo.kontrole.srednia, dbo.kontrole.grsredniej, dbo.kontrole.maks, dbo.kontrole.minim, 
                      dbo.kontrole.qn, dbo.kontrole.T1, dbo.kontrole.status, dbo.users.imie + ' ' + dbo.users.nazwisko AS oper, dbo.towary.kod AS kor_tow, 
                      dbo.towary.nazwa AS tow_nazwa, (dbo.kontrole.T1 + dbo.kontrole.T1) / (6 * dbo.kontrole.odch_st) AS cp, 
                      dbo.kontrole.qn - dbo.kontrole.T1 AS DGT, dbo.kontrole.qn + dbo.kontrole.T1 AS GGT, (dbo.kontrole.qn + dbo.kontrole.T1 - dbo.kontrole.srednia) 
                      / (3 * dbo.kontrole.odch_st) AS CPK1, (dbo.kontrole.srednia - dbo.kontrole.qn + dbo.kontrole.T1) / (3 * dbo.kontrole.odch_st) AS CPK2, 
                      CASE WHEN (dbo.kontrole.qn + dbo.kontrole.T1 - dbo.kontrole.srednia) / (3 * dbo.kontrole.odch_st) 
                      > (dbo.kontrole.srednia - dbo.kontrole.qn + dbo.kontrole.T1) / (3 * dbo.kontrole.odch_st) THEN (dbo.kontrole.srednia - dbo.kontrole.qn + dbo.kontrole.T1) 
                      / (3 * dbo.kontrole.odch_st) ELSE (dbo.kontrole.qn + dbo.kontrole.T1 - dbo.kontrole.srednia) / (3 * dbo.kontrole.odch_st) END AS CPK, 
                      CASE LEFT(kontrole.status, 3) 
                      WHEN 'OOO' THEN 'POZYTYWNY' WHEN 'LOO' THEN 'POZYTYWNY' WHEN 'SOO' THEN 'NEGATYWNY-SR.<SR.DOP.' WHEN 'SO1' THEN 'NEGATYWNY-SR.<SR.DOP. 2T-BŁ'
                       WHEN 'SO3' THEN 'NEGATYWNY-SR.<SR.DOP. 2T-BŁ' WHEN 'S1O' THEN 'NEGATYWNY-SR.<SR.DOP. T-BŁ' WHEN 'S1O' THEN 'NEGATYWNY-SR.<SR.DOP. T-BŁ'
                       WHEN 'S3O' THEN 'NEGATYWNY-SR.<SR.DOP. T-BŁ' WHEN 'S13' THEN 'NEGATYWNY-SR.<SR.DOP. T-BŁ 2T-BŁ' WHEN 'S33' THEN 'NEGATYWNY-SR.<SR.DOP. T-BŁ 2T-BŁ'
                       WHEN 'S33' THEN 'NEGATYWNY-SR.<SR.DOP. T-BŁ 2T-BŁ' WHEN 'O1O' THEN 'NEGATYWNY-T-BŁ' WHEN 'O11' THEN 'NEGATYWNY-T-BŁ 2T-BŁ' WHEN
                       'O3O' THEN 'NEGATYWNY-T-BŁ' WHEN 'O13' THEN 'NEGATYWNY-T-BŁ 2T-BŁ' WHEN 'O33' THEN 'NEGATYWNY-T-BŁ 2T-BŁ' WHEN 'O33' THEN 'NEGATYWNY-T-BŁ 2T-BŁ'
                       ELSE 'NEGATYWNY' END AS statusString, dbo.users.kod AS kod_oper, dbo.wagi.id AS id_waga
FROM         dbo.users INNER JOIN
                      dbo.kontrole INNER JOIN
                      dbo.wagi ON dbo.kontrole.id_wagi = dbo.wagi.id ON dbo.users.kod = dbo.kontrole.kod_usera INNER JOIN
                      dbo.towary ON dbo.kontrole.kod_towaru = dbo.towary.kod
WHERE     (dbo.kontrole.odch_st <> 0)";
            FixView("V_RAP_STAB_PROCESU", local_sql);

            // Aggregates weighings per Run, Run_opis and product: count, mean, STDEV, extremes and
            // averaged qn and T1. Cp here is (AVG(masa) - (AVG(qn) - AVG(T1)))/(6·STDEV), and CPK
            // is the smaller of the two one-sided ratios, as in the view above. A group with a
            // single weighing has a NULL STDEV, so its Cp and CPK come out NULL. The nested IN
            // filter drops weighings whose control has a NULL Run, because NULL matches no IN
            // list.
            local_sql =
@"CREATE VIEW [dbo].[V_RAP_STAB_PROCESU_RUN]
AS
SELECT       kon.Run,kon.Run_opis, tow.kod, tow.nazwa, MIN(kon.datagodzst) AS RunStart, MAX(kon.datagodzzak) AS RunStop, COUNT(waz.id) AS ile_pom, 
                      AVG(waz.masa) AS sr, STDEV(waz.masa) AS stdev, MAX(waz.masa) AS maks, MIN(waz.masa) AS minim, MAX(kon.qn) AS konQnMax, MIN(kon.qn) 
                      AS konQnMin, AVG(kon.qn) AS QN, AVG(kon.T1) AS T1, AVG(kon.qn) - AVG(kon.T1) AS DGT, (AVG(waz.masa) - (AVG(kon.qn) - AVG(kon.T1))) 
                      / (6 * STDEV(waz.masa)) AS Cp, CASE WHEN (AVG(kon.qn) + AVG(kon.t1) - AVG(masa)) / (3 * STDEV(masa)) > (AVG(masa) - AVG(kon.qn) + AVG(kon.t1)) 
                      / (3 * STDEV(masa)) THEN (AVG(masa) - AVG(kon.qn) + AVG(kon.t1)) / (3 * STDEV(masa)) ELSE (AVG(kon.qn) + AVG(kon.t1) - AVG(masa)) / (3 * STDEV(masa))
                       END AS CPK
FROM         dbo.wazenia AS waz INNER JOIN
                      dbo.kontrole AS kon ON waz.nr_kontroli = kon.id INNER JOIN
                      dbo.towary AS tow ON kon.kod_towaru = tow.kod
WHERE     (waz.nr_kontroli IN
                          (SELECT     id
                            FROM          dbo.kontrole
                            WHERE      (Run IN
                                                       (SELECT DISTINCT Run
                                                         FROM          dbo.kontrole AS kontrole_1))))
GROUP BY kon.Run,kon.Run_opis, tow.kod, tow.nazwa";
            FixView("V_RAP_STAB_PROCESU_RUN", local_sql);

            // Pairs each weighing's mass and time with its control's Run, qn, product, user, scale
            // and T1. The join is inner, so a weighing without a matching control is left out.
            local_sql =
@"CREATE VIEW [dbo].[V_RAP_WAZENIA_WYKRES]
AS
SELECT     dbo.wazenia.masa, dbo.wazenia.datagodz, dbo.kontrole.Run, dbo.kontrole.qn, dbo.kontrole.kod_towaru, dbo.kontrole.kod_usera, dbo.kontrole.id_wagi, 
                      dbo.kontrole.Numer AS nr_kontroli, dbo.kontrole.T1, dbo.kontrole.strnumer
FROM         dbo.wazenia INNER JOIN
                      dbo.kontrole ON dbo.wazenia.nr_kontroli = dbo.kontrole.id
";
            FixView("V_RAP_WAZENIA_WYKRES", local_sql);
        }

        #endregion

        #region    TWORZENIE TABEL

        /// <summary>
        /// Creates missing tables. Each CREATE TABLE is guarded by an existence check on sysobjects
        /// with IsUserTable, so a table that exists is left as it is, even if its columns differ;
        /// later column changes are made by FixFields. Where IF has no BEGIN...END, it still
        /// governs the single CREATE TABLE that follows. Every statement goes through AddTable,
        /// which logs it and records failures.
        /// </summary>
        public void FixTables()
        {
            // The primary key (mags_id, articles_id, seria) allows one stock row per store,
            // article and series. These are the same three values magGet and magPut use to find
            // the row they update. seria is NOT NULL, which is why the callers turn a missing
            // series into '0'. mags_out defaults to 0 while mags_in has no default, which is why
            // magPut wraps mags_in in ISNULL. data_prz, read by V_mags_articles, is added by
            // FixFields.
            string local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[mags_articles]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
BEGIN
CREATE TABLE [dbo].[mags_articles](
	[mags_articles_id] [bigint] IDENTITY(1,1) NOT NULL,
	[mags_id] [bigint] NOT NULL,
	[articles_id] [bigint] NOT NULL,
	[state_articles] [real] NOT NULL,
	[mags_in] [real] NULL,
	[mags_out] [real] NULL CONSTRAINT [DF__mags_arti__mags___735BD47E]  DEFAULT ((0)),
	[mags_turn] [real] NULL,
	[seria] [varchar](200) NOT NULL,
 CONSTRAINT [PK_mags_articles] PRIMARY KEY CLUSTERED 
(
	[mags_id] ASC,
	[articles_id] ASC,
	[seria] ASC
) ON [PRIMARY]
) ON [PRIMARY]
END";
            AddTable(local_sql);

            local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[mags_docs_type]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
BEGIN
CREATE TABLE [dbo].[mags_docs_type](
	[mags_docs_type_id] [int] NOT NULL,
	[operation_name] [varchar](50) NOT NULL,
	[operation_description] [varchar](500) NOT NULL,
 CONSTRAINT [mags_docs_type_pkey] PRIMARY KEY CLUSTERED 
(
	[mags_docs_type_id] ASC
) ON [PRIMARY]
) ON [PRIMARY]
END";
            AddTable(local_sql);

            // magGet and magPut write one row here per recorded stock movement, passing getdate()
            // for datetimeoper.
            local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[mags_docs_history]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
BEGIN
CREATE TABLE [dbo].[mags_docs_history](
	[mags_docs_state_history_id] [bigint] IDENTITY(1,1) NOT NULL,
	[mags_id] [bigint] NOT NULL,
	[ew1_wazenia_id] [bigint] NOT NULL,
	[ew1_trans_id] [bigint] NULL,
	[rec_waz_id] [nchar](10) NULL,
	[articles_id] [bigint] NOT NULL,
	[operation_value] [real] NOT NULL,
	[datetimeoper] [datetime] NOT NULL CONSTRAINT [DF__mags_docs__statu__629A9179]  DEFAULT ((0)),
	[mags_docs_type_id] [int] NULL,
	[status] [int] NULL,
	[program_type] [nchar](5) NULL,
	[mm_mags_id] [bigint] NULL,
 CONSTRAINT [PK_mags_docs_state_history] PRIMARY KEY CLUSTERED 
(
	[mags_docs_state_history_id] ASC
) ON [PRIMARY]
) ON [PRIMARY]
END";
            AddTable(local_sql);

            // ew1_kontrahenci_grupy and ew1_towary_grupy are created without a key, so duplicate
            // ids are accepted.
            local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[ew1_kontrahenci_grupy]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
 
CREATE TABLE [dbo].[ew1_kontrahenci_grupy](
	[id] [bigint] NOT NULL,
	[nazwa] [varchar](50) NULL)";
            AddTable(local_sql);

            local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[ew1_towary_grupy]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
 
 CREATE TABLE [dbo].[ew1_towary_grupy](
	[id] [bigint] NOT NULL,
	[nazwa] [varchar](50) NULL)";
            AddTable(local_sql);

            local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[rec_receptury]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
 
CREATE TABLE [dbo].[rec_receptury](
	[id] [int] IDENTITY(1,1) NOT NULL,
	[nazwa] [varchar](35) NOT NULL,
	[data_utw] [datetime] NULL CONSTRAINT [DF_rec_receptury_data_utw]  DEFAULT (getdate()),
	[ladowana_do_wagi] [int] NULL,
	[archiwalna] [bit] NULL)";
            AddTable(local_sql);

            local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[rec_skladniki_receptury]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
 
CREATE TABLE [dbo].[rec_skladniki_receptury](
	[id] [bigint] IDENTITY(1,1) NOT NULL,
	[nr_receptury] [int] NOT NULL,
	[kod_towaru] [bigint] NOT NULL,
	[ilosc] [real] NOT NULL,
	[jednostka] [varchar](50) NOT NULL,
	[nrwagi] [int] NULL,
	[kolejnosc_nawazania] [int] NULL,
	[progdolny] [real] NULL,
	[progorny] [real] NULL,
	[pomin_na_wadze] [bit] NULL,
	[faza] [varchar](50) NULL)";
            AddTable(local_sql);

            local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[rec_status]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
 
CREATE TABLE [dbo].[rec_status](
	[id] [int] NOT NULL,
	[status] [varchar](50) NOT NULL)";
            AddTable(local_sql);

            // Holds one line per component of a production order. rec_create_szcz_zlecenia fills
            // it from a recipe, copying the quantity into both ilosc_oczekiwana and
            // ilosc_oczekiwana_default, so that rec_przelicz_szcz_zlecenia can later rescale from
            // the default.
            local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[rec_szczegoly_zlecenia]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
 
CREATE TABLE [dbo].[rec_szczegoly_zlecenia](
	[id] [int] IDENTITY(1,1) NOT NULL,
	[id_zlecenia] [int] NOT NULL,
	[Nazwa_Surowca] [varchar](50) NULL,
	[kod_surowca] [bigint] NOT NULL,
	[jednostka] [varchar](50) NULL,
	[ilosc_oczekiwana] [real] NULL CONSTRAINT [DF_rec_szczegoly_zlecenia_ilosc_oczekiwana]  DEFAULT ((0)),
	[ilosc_zwazona_br] [real] NULL CONSTRAINT [DF_rec_szczegoly_zlecenia_ilosc_zwazona_br]  DEFAULT ((0)),
	[ilosc_zwazona_nt] [real] NULL CONSTRAINT [DF_rec_szczegoly_zlecenia_ilosc_zwazona_nt]  DEFAULT ((0)),
	[tara] [real] NULL CONSTRAINT [DF_rec_szczegoly_zlecenia_tara]  DEFAULT ((0)),
	[korekta] [real] NULL CONSTRAINT [DF_rec_szczegoly_zlecenia_korekta]  DEFAULT ((0)),
	[nr_serii_surowca] [varchar](50) NULL,
	[nr_dostawy] [varchar](50) NULL,
	[wykonal] [varchar](50) NULL,
	[uwagi] [varchar](150) NULL,
	[nrwagi] [int] NULL,
	[kolejnosc_nawazania] [int] NULL,
	[progdolny] [float] NULL,
	[progorny] [float] NULL,
	[HX_status] [int] NULL,
	[pomin_na_wadze] [bit] NULL,
	[tmp_zwazone] [real] NULL,
	[tmp_LOT_zwazone] [real] NULL,
	[tmp_LOT_tara] [real] NULL,
	[tmp_LOT] [varchar](50) NULL,
	[rework] [bit] NULL,
	[ilosc_oczekiwana_default] [real] NULL,
	[tmp_tara] [real] NULL,
	[faza] [varchar](50) NULL,
	[zrodlo] [int] NULL,
	[cel] [int] NULL)";
            AddTable(local_sql);

            local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[rec_wazenia_temp]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
 
CREATE TABLE [dbo].[rec_wazenia_temp](
	[Id_wazenia] [int] IDENTITY(1,1) NOT NULL,
	[Nr_wagi] [int] NULL,
	[kod_receptury] [int] NULL,
	[id_zlecenia] [int] NULL,
	[Id_wsadu_46] [varchar](25) NULL,
	[kod_surowca] [int] NULL,
	[nr_seri_surowca] [varchar](25) NULL,
	[masa] [float] NULL,
	[znacznik_konca] [int] NULL,
	[kod_operatora] [int] NULL,
	[data_godz] [datetime] NULL,
	[tara] [real] NULL
) ON [PRIMARY]
";
            AddTable(local_sql);

            // wystawil, wykonal and zatwierdzil start as varchar(50) here, and FixFields converts
            // them to bigint with fix_col_type. Id_towar_wynik, which rec_zlecenie_ended reads, is
            // added by FixFields.
            local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[rec_zlecenia]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
 
CREATE TABLE [dbo].[rec_zlecenia](
	[id] [int] IDENTITY(1,1) NOT NULL,
	[nr_zlecenia] [varchar](30) NOT NULL,
	[nazwa] [varchar](50) NULL,
	[kod_recept] [int] NULL,
	[ilosc] [real] NULL,
	[data_wystawienia] [datetime] NULL,
	[data_realizacji] [datetime] NULL,
	[data_zatwierdzenia] [datetime] NULL,
	[wystawil] [varchar](50) NULL,
	[wykonal] [varchar](50) NULL,
	[zatwierdzil] [varchar](50) NULL,
	[status] [int] NULL,
	[uwagi] [varchar](250) NULL,
	[Sop_przyg_wag] [varchar](100) NULL,
	[Sop_przyg_pomocy] [varchar](100) NULL,
	[Sop_przyg_pomieszcz] [varchar](100) NULL,
	[Sop_nawazanie] [varchar](100) NULL,
	[status_46] [int] NULL,
	[id_trans] [bigint] NULL,
	[kod_kreskowy] [varchar](100) NULL,
	[zrodlo] [int] NULL,
	[cel] [int] NULL)";
            AddTable(local_sql);

            // Order header. RS_V_ZLECENIA_SIATKA_NAGLOWEK joins status to ew1_zlecenie_status with
            // an inner join, so an order is listed there only when its status has a matching row.
            local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[ew1_zlecenie]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
 
CREATE TABLE [dbo].[ew1_zlecenie](
	[id] [int] IDENTITY(1,1) NOT NULL,
	[symbol_zlecenia] [varchar](100) NOT NULL,
	[id_wagi] [int] NULL,
	[id_kontr] [int] NULL,
	[zrodlo] [int] NULL,
	[cel] [int] NULL,
	[status] [int] NULL,
	[licznik_wazen] [int] NOT NULL DEFAULT (0),
	[Id_wagowy] [bigint] NULL,
	[brygada] [int] NULL,
	[data_wyst] [datetime] NULL,
	[data_zakonczenia] [datetime] NULL,
	[nazwa_zlecenia] [varchar](100) NULL,
	[uwagi] [varchar](500) NULL,
	[wystawiajacy] [varchar](100) NULL)";
            AddTable(local_sql);

            local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[ew1_zlecenie_status]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
 
CREATE TABLE [dbo].[ew1_zlecenie_status](
	[id] [int] NOT NULL,
	[nazwa] [varchar](50) NULL
) ON [PRIMARY]";
            AddTable(local_sql);

            // tmp_ilosc and licznik_wazen start as NOT NULL with a default of 0. FixFields later
            // sends nullable type clauses for both.
            local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[ew1_zlecenie_szcz]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
 
CREATE TABLE [dbo].[ew1_zlecenie_szcz](
	[id] [int] IDENTITY(1,1) NOT NULL,
	[id_zlecenia] [int] NULL,
	[id_towar] [int] NULL,
	[tmp_ilosc] [float] NOT NULL DEFAULT (0),
	[licznik_wazen] [int] NOT NULL DEFAULT (0),
	[ilosc] [float] NULL,
	[temperatura] [float] NULL,
	[porcja] [float] NULL,
	[cena] [float] NULL)";
            AddTable(local_sql);

            // Unlike the other statements, this one alters an existing table: it adds a clustered
            // primary key on ew1_grupy.id when sysindexes has no index named PK_ew1_grupy. It
            // fails, and the failure is logged, if ew1_grupy does not exist or its id column holds
            // duplicates or NULLs.
            local_sql =
@"IF  not  EXISTS (SELECT * FROM dbo.sysindexes WHERE id = OBJECT_ID(N'[dbo].[ew1_grupy]') AND name = N'PK_ew1_grupy')
ALTER TABLE ew1_grupy
ADD  CONSTRAINT [PK_ew1_grupy] PRIMARY KEY CLUSTERED 
(
	[id] ASC
)";
            AddTable(local_sql);

            local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[RS_RIGHTS]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
 
CREATE TABLE [dbo].[RS_RIGHTS](
	[id] [bigint] IDENTITY(1,1) NOT NULL,
	[right_kode] [varchar](50) NULL,
	[right_name] [varchar](500) NULL,
	[right_nameEN] [varchar](500) NULL,
	[Module] [nchar](10) NULL,
	[right_namePL] [varchar](500) NULL,
 CONSTRAINT [PK_RS_RIGHTS] PRIMARY KEY CLUSTERED 
(
	[id] ASC
)) ON [PRIMARY]";
            AddTable(local_sql);

            local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[RS_RIGHTS_GROUPS]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
 
CREATE TABLE [dbo].[RS_RIGHTS_GROUPS](
	[id_group] [int] NOT NULL,
	[id_right] [int] NOT NULL,
	[hasright] [bit] NULL,
 CONSTRAINT [PK_RS_RIGHTS_GROUPS] PRIMARY KEY CLUSTERED 
(
	[id_group] ASC,
	[id_right] ASC
)) ON [PRIMARY]";
            AddTable(local_sql);

            local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[RS_USER_LOGINS]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
 
CREATE TABLE [dbo].[RS_USER_LOGINS](
	[datetime] [datetime] NOT NULL,
	[appName] [varchar](50) NULL,
	[who] [varchar](50) NOT NULL,
	[waga_id] [int] NULL,
	[resoult] [bit] NOT NULL
) ON [PRIMARY]";
            AddTable(local_sql);



            local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[ew1_opakowania]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
 CREATE TABLE [dbo].[ew1_opakowania](
	[id] [int] IDENTITY(1,1) NOT NULL,
	[skod] [varchar](50) NULL,
	[nazwa] [varchar](200) NULL,
	[kod_kreskowy] [varchar](200) NULL,
	[masa] [real] NULL,
	[paleta] [int] NULL,
 CONSTRAINT [PK_ew1_opakowania] PRIMARY KEY CLUSTERED 
(
	[id] ASC
)
) ";
            AddTable(local_sql);

            local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[ew1_wazenia_opakowania]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
CREATE TABLE [dbo].[ew1_wazenia_opakowania](
	[id] [int] IDENTITY(1,1) NOT NULL,
	[id_wazenia] [int] NULL,
	[id_opak] [int] NULL,
	[sztuk] [int] NULL,
	[masa_sztuki] [real] NULL,
	[zrodlo] [int] NULL,
	[cel] [int] NULL,
 CONSTRAINT [PK_ew1_wazenia_opakowania] PRIMARY KEY CLUSTERED 
(
	[id] ASC
)
)";
            AddTable(local_sql);


            local_sql =
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[ew1_wazenia_opakowania_temp]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
CREATE TABLE [dbo].[ew1_wazenia_opakowania_temp](
	[id] [int] IDENTITY(1,1) NOT NULL,
	[id_trans] [int] NULL,
	[id_opak] [int] NOT NULL,
	[sztuk] [int] NOT NULL,
	[masa_sztuki] [real] NOT NULL,
	[id_waga] [int] NOT NULL,
	[zrodlo] [int] NULL,
	[cel] [int] NULL
) ";
            AddTable(local_sql);

local_sql=
@"IF NOT EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].[ew1_op_brygady]') AND OBJECTPROPERTY(id, N'IsUserTable') = 1)
CREATE TABLE [dbo].[ew1_op_brygady](
	[id] [int] IDENTITY(1,1) NOT NULL,
	[nazwa] [varchar](50) NULL,
	[aktywna] [bit] NULL
) ON [PRIMARY]
";
            AddTable(local_sql);
        }

        #endregion

        #region LEGACY
        public void FixFromOldProgram()
        {
        }
        #endregion

        #region Dodawanie zmiennych do istniejacych tabel
        /// <summary>
        /// Runs one DDL statement on the default connection. A true RunProc result is handled as a
        /// failure and goes to the log box and to ErrorList with the full statement text. Unlike
        /// the file runners, no error number is ignored here.
        /// </summary>
        void AddTable(string definition)
        {
            DataAccess data = new DataAccess();
            AddToLB(definition);
            string localDopisek_TMP = "";
            if (data.RunProc(CnnString.Get(), definition,out localDopisek_TMP))
            {
                AddToLB(localDopisek_TMP);
                HasErrors = true;
                ErrorList = ErrorList + " AddTable ERRORR " + localDopisek_TMP + "   " + definition + "\n";
            }
        }
        
        /// <summary>
        /// Replaces a view in two separate batches: first a drop, guarded by an IsView check, then
        /// the CREATE VIEW text. They are separate because CREATE VIEW must be the first statement
        /// of its batch, and dropping first avoids the error for a name that already exists. A
        /// failed drop is logged but the create is still tried. If the create fails after a
        /// successful drop, the database is left without that view until the next run.
        /// </summary>
        void FixView(string ViewName, string definition)
        {
            DataAccess data = new DataAccess();
            AddToLB("VIEW  :" + ViewName);
            AddToLB(definition);

            string sql = "if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[" + ViewName
            + "]') and OBJECTPROPERTY(id, N'IsView') = 1) drop view [dbo].[" + ViewName + "]"
            ;
            string localDopisek_TMP = "";
            if (data.RunProc(CnnString.Get(), sql, out localDopisek_TMP))
            {
                AddToLB(localDopisek_TMP);
                HasErrors = true;
                ErrorList = ErrorList + " FixView ERRORR " + localDopisek_TMP + "   " + sql + "\n";
            }

            if (data.RunProc(CnnString.Get(), definition, out localDopisek_TMP))
            {
                AddToLB(localDopisek_TMP);
                HasErrors = true;
                ErrorList = ErrorList + " FixView ERRORR " + localDopisek_TMP + "   " + definition + "\n";
            }
        }
        /// <summary>
        /// Same drop-then-create pattern for a trigger. The existence test matches the name only,
        /// with no type filter, unlike FixSP and FixFunction. Errors are recorded in ErrorList
        /// without the SQL text.
        /// </summary>
        void FixTrigger(string TriggerName, string definition)
        {
            string localDopisek_TMP = "";
            AddToLB("Trigger" + TriggerName);
            AddToLB(definition);
            DataAccess data = new DataAccess();
            string sql = "IF  EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].["
            +TriggerName +"]'))"+System.Environment.NewLine+"DROP TRIGGER [dbo].["
            +TriggerName +"]";

            if (data.RunProc(CnnString.Get(), sql, out localDopisek_TMP))
            {
                AddToLB(localDopisek_TMP);
                HasErrors = true;
                ErrorList = ErrorList + localDopisek_TMP + "\n";
            }
            if (data.RunProc(CnnString.Get(), definition, out localDopisek_TMP))
            {
                AddToLB(localDopisek_TMP);
                HasErrors = true;
                ErrorList = ErrorList + localDopisek_TMP + "\n";
            }
        }
        /// <summary>
        /// Drops a procedure when OBJECT_ID finds it with type P or PC, then runs the CREATE
        /// PROCEDURE text. Errors are recorded without the SQL text. It is public, so code outside
        /// this class can install a procedure the same way.
        /// </summary>
        public void FixSP(string SP, string definition)
        {
            string localDopisek_TMP = "";
            AddToLB("SP:" + SP);
            AddToLB(definition);
            DataAccess data = new DataAccess();
            string sql = "IF  EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].["
            + SP + "]') AND type in (N'P', N'PC'))"+System.Environment.NewLine+"DROP PROCEDURE [dbo].["
            + SP + "]";
            if (data.RunProc(CnnString.Get(), sql, out localDopisek_TMP))
            {
                AddToLB(localDopisek_TMP);
                HasErrors = true;
                ErrorList = ErrorList + localDopisek_TMP + "\n";
            }

            if (data.RunProc(CnnString.Get(), definition, out localDopisek_TMP))
            {
                AddToLB(localDopisek_TMP);
                HasErrors = true;
                ErrorList = ErrorList + localDopisek_TMP + "\n";
            }
        }

        /// <summary>
        /// Drops the object only when its type is one of the function kinds FN, IF, TF, FS or FT,
        /// then runs the CREATE FUNCTION text. Its log-box header reads "SP:", the same as FixSP's.
        /// </summary>
        void FixFunction(string SP, string definition)
        {
            string localDopisek_TMP = "";
            AddToLB("SP:" + SP);
            AddToLB(definition);
            DataAccess data = new DataAccess();
            string sql = "IF  EXISTS (SELECT * FROM dbo.sysobjects WHERE id = OBJECT_ID(N'[dbo].["
            + SP + "]') AND type in (N'FN', N'IF', N'TF', N'FS', N'FT'))"+System.Environment.NewLine+"DROP FUNCTION [dbo].["
            + SP + "]" ;

            if (data.RunProc(CnnString.Get(), sql, out localDopisek_TMP))
            {
                AddToLB(localDopisek_TMP);
                HasErrors = true;
                ErrorList = ErrorList + localDopisek_TMP + "\n";
            }

            if (data.RunProc(CnnString.Get(), definition, out localDopisek_TMP))
            {
                AddToLB(localDopisek_TMP);
                HasErrors = true;
                ErrorList = ErrorList + localDopisek_TMP + "\n";
            }
        }

        /// <summary>
        /// Runs a data statement and shows it in the log box, but the RunProc result is discarded,
        /// so a failure sets neither HasErrors nor ErrorList.
        /// </summary>
        void AddValueToTable(string sql)
        {
            string localDopisek_TMP = "";
             AddToLB("VALUE :");
             AddToLB(sql);
            DataAccess da = new DataAccess();
            if (da.RunProc(CnnString.Get(), sql,out localDopisek_TMP))
            {
            }
        }
#endregion
        #region Sprawdzanie tabel
        /// <summary>
        /// Decides whether the database needs the upgrade by comparing the stored "dbCurrNumber"
        /// option with the constant of the same name, as text rather than as numbers. Example:
        /// stored "9.05.04" sorts below "9.05.05", so the result is true; an equal or higher string
        /// gives false. Any exception while reading the option or comparing also returns true.
        /// </summary>
        public bool HaveToFix()
        {
            DataAccess data = new DataAccess();
            try
            {
                if (data.GetOptionFromEw1Opcjie("dbCurrNumber").CompareTo(dbCurrNumber) < 0)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                //brak opcji bo to nowa baza danych
                return true;
            }
        }
        #endregion
        #endregion
        #region KTP
        /// <summary>
        /// Installs the MAG trigger on ew1_wazenia through FixTrigger, so that new weighings are
        /// posted to stock.
        /// </summary>
        void FixTriggers()
        {
            string local_sql="";

           

            // MAG runs after each INSERT on ew1_wazenia. MagsGetMags_docs_type_id turns zrodlo and
            // cel into a document type, and a NULL series becomes '0'. A weighing without a
            // transaction (NULL or 0) is skipped. Types 1 and 3 add the mass to store cel, 2 and 4
            // take it from store zrodlo, and 5 does both, with mm_mags_id set to cel. Example:
            // zrodlo 3, cel 7 and mass 1200 give type 5, so +1200 goes to store 7 and -1200 to
            // store 3. When both are 0 the type is NULL and no branch runs.
            local_sql =
@"CREATE TRIGGER [dbo].[MAG]

ON [dbo].[ew1_wazenia]
AFTER INSERT
AS
Declare @wazDataCzas DateTime
Declare @wazzrodlo int
Declare @wazcel int
Declare @wazid_towar int
Declare @wazmasa_calkowita real
Declare @wazid bigint
Declare @transid bigint
Declare @mm_mags_id bigint
Declare @mags_id bigint
Declare @kod_serii varchar(50) 

Select @wazDataCzas = data_czas,@wazid_towar=id_towar,@wazmasa_calkowita=masa_calkowita,
@wazzrodlo=zrodlo,@kod_serii=kod_serii,@wazcel=cel,@transid=   id_trans_wystapienia,@wazid=id
from inserted
declare @docType int
set @docType = dbo.MagsGetMags_docs_type_id(@wazzrodlo,@wazcel)

if  @kod_serii is null 
begin 
set @kod_serii ='0'
end

 if @transid is null or @transid=0  return 
if @docType<>5 --rozne od mm
SET @mm_mags_id=0
else
SET @mm_mags_id =@wazcel 
 
if @docType=1 or @docType=3-- PZ Przyjęcie na magazyn PW Przychód wewnętrzny
Exec dbo.magPut
@mags_id= @wazcel,@articles_id= @wazid_towar,@value =@wazmasa_calkowita,
@prog=1,@wazId=@wazid,@transId=@transid,@docType=@docType,@mm_mags_id=@mm_mags_id,@kod_serii=@kod_serii


if @docType=2 or @docType=4-- WZ Wydanie z magazynu RW Rozchód wewnętrzny
Exec dbo.magGet
@mags_id= @wazzrodlo,@articles_id= @wazid_towar,@value =@wazmasa_calkowita,
@prog=1,@wazId=@wazid,@transId=@transid,@docType=@docType,@mm_mags_id=@mm_mags_id,@kod_serii=@kod_serii

if @docType=5 -- MM
begin 
Exec dbo.magPut
@mags_id= @wazcel,@articles_id= @wazid_towar,@value =@wazmasa_calkowita,
@prog=1,@wazId=@wazid,@transId=@transid,@docType=@docType,@mm_mags_id=@mm_mags_id,@kod_serii=@kod_serii

Exec dbo.magGet
@mags_id= @wazzrodlo,@articles_id= @wazid_towar,@value =@wazmasa_calkowita,
@prog=1,@wazId=@wazid,@transId=@transid,@docType=@docType,@mm_mags_id=@mm_mags_id,@kod_serii=@kod_serii
end";
            FixTrigger("MAG",local_sql);
        }
        #endregion
        #region KTP MAG
        /// <summary>
        /// Recreates the stock, packaging, transaction, weighing and recipe views through FixView.
        /// Several of them read columns that FixFields adds, such as mags_articles.data_prz,
        /// ew1_trans_wystapienie.id_zlecenie and ew1_zlecenie.modul, and tables from FixTables such
        /// as ew1_op_brygady. CREATE VIEW fails while a referenced column or table is absent, so
        /// those methods must run first.
        /// </summary>
        void FixViewsMag()
        {
            string local_sql = "";
            local_sql = @"CREATE VIEW [dbo].[V_mags_Opakow]
AS
SELECT     id, skod, nazwa, masa, paleta, kod_kreskowy
FROM         dbo.ew1_opakowania";

            FixView("V_mags_Opakow", local_sql);

            local_sql =
@"CREATE VIEW [dbo].[V_mags_OpakowWazenia]
AS
SELECT     dbo.ew1_wazenia_opakowania.id_wazenia, dbo.ew1_opakowania.skod, dbo.ew1_opakowania.nazwa, dbo.ew1_wazenia_opakowania.sztuk, 
                      dbo.ew1_wazenia_opakowania.masa_sztuki
FROM         dbo.ew1_opakowania INNER JOIN
                      dbo.ew1_wazenia_opakowania ON dbo.ew1_opakowania.id = dbo.ew1_wazenia_opakowania.id_opak
";

            FixView("V_mags_OpakowWazenia", local_sql);

            // Stan divides state_articles by 1000 unless the product unit starts with "sz", and
            // TowJedn shows "szt" or "kg" on the same test. Example: state_articles 12500 for a
            // product in kg gives Stan 12.5; for a unit starting with "sz", Stan stays 12500.
            local_sql =
              @"CREATE VIEW [dbo].[V_mags_articles]
AS
SELECT     dbo.ew1_magazyny_info.nazwa AS Magazyn, dbo.ew1_towary.nazwa AS Towar, 
                      CASE left(dbo.ew1_towary.jedn,2) WHEN 'sz' THEN state_articles ELSE state_articles END AS state_articles, CASE left(dbo.ew1_towary.jedn,2) WHEN 'sz' THEN state_articles ELSE state_articles/1000 END  AS Stan, 
                      dbo.mags_articles.mags_in, dbo.mags_articles.mags_out, dbo.ew1_towary.sKod, CASE left(dbo.ew1_towary.jedn,2) WHEN 'sz' THEN 'szt' ELSE 'kg' END AS TowJedn, 
                      dbo.mags_articles.seria, dbo.mags_articles.data_prz 
FROM         dbo.mags_articles INNER JOIN
                      dbo.ew1_towary ON dbo.mags_articles.articles_id = dbo.ew1_towary.id INNER JOIN
                      dbo.ew1_magazyny_info ON dbo.mags_articles.mags_id = dbo.ew1_magazyny_info.id
";

            FixView("V_mags_articles", local_sql);

            // Left joins keep every transaction even when its contractor, operator, type or stores
            // have no row, showing NULL names in those columns. ew1_magazyny_info is joined twice,
            // once as the source store and once, under an alias, as the target store.
            local_sql =
          @"CREATE VIEW [dbo].[V_mags_transakcja]
AS
SELECT     dbo.ew1_trans_wystapienie.symbol_wyst_tranz, dbo.ew1_trans_wystapienie.data_startu, dbo.ew1_trans_wystapienie.data_zakoncz, dbo.ew1_op.sImie_nazw, 
                      dbo.ew1_kontrahenci.nazwa AS Kont, dbo.ew1_trans_wystapienie.id, dbo.ew1_magazyny_info.nazwa AS zrodlo, ew1_magazyny_info_1.nazwa AS cel, 
                      dbo.ew1_trans_typy.symbol AS typ,
                      dbo.ew1_trans_typy.opis AS typ_opis
FROM         dbo.ew1_trans_wystapienie LEFT OUTER JOIN
                      dbo.ew1_kontrahenci ON dbo.ew1_trans_wystapienie.id_kontr = dbo.ew1_kontrahenci.id LEFT OUTER JOIN
                      dbo.ew1_op ON dbo.ew1_trans_wystapienie.id_operatora = dbo.ew1_op.id LEFT OUTER JOIN
                      dbo.ew1_trans_typy ON dbo.ew1_trans_wystapienie.typ = dbo.ew1_trans_typy.id LEFT OUTER JOIN
                      dbo.ew1_magazyny_info ON dbo.ew1_trans_wystapienie.zrodlo = dbo.ew1_magazyny_info.id LEFT OUTER JOIN
                      dbo.ew1_magazyny_info AS ew1_magazyny_info_1 ON dbo.ew1_trans_wystapienie.cel = ew1_magazyny_info_1.id
";

            FixView("V_mags_transakcja", local_sql);

            // Divides masa_calkowita by 1000 when the unit starts with "kg", so 2350 becomes 2.35,
            // and shows it unchanged otherwise. The inner joins drop weighings whose transaction
            // or product row is absent, while contractor, operator and scale are optional.
            local_sql =
    @"CREATE VIEW [dbo].[V_mags_wazenie]
AS
SELECT     dbo.ew1_trans_wystapienie.symbol_wyst_tranz AS Trans, dbo.ew1_wazenia.data_czas, dbo.ew1_towary.nazwa AS TowNazwa, dbo._scale.sName AS Waga, 
                      dbo.ew1_op.sImie_nazw AS Oper, dbo.ew1_kontrahenci.nazwa AS Kontrah, dbo.ew1_wazenia.id, 
                      dbo.ew1_wazenia.id_trans_wystapienia, dbo.ew1_towary.jedn, 
       CASE LEFT(dbo.ew1_towary.jedn, 2) WHEN 'kg' THEN dbo.ew1_wazenia.masa_calkowita / 1000 ELSE dbo.ew1_wazenia.masa_calkowita END AS masa_calkowita, dbo.ew1_wazenia.kod_serii as kod_serii 
FROM         dbo.ew1_wazenia INNER JOIN
                      dbo.ew1_trans_wystapienie ON dbo.ew1_wazenia.id_trans_wystapienia = dbo.ew1_trans_wystapienie.id INNER JOIN
                      dbo.ew1_towary ON dbo.ew1_wazenia.id_towar = dbo.ew1_towary.id LEFT OUTER JOIN
                      dbo.ew1_kontrahenci ON dbo.ew1_wazenia.id_kontrah = dbo.ew1_kontrahenci.id LEFT OUTER JOIN
                      dbo.ew1_op ON dbo.ew1_wazenia.id_operator = dbo.ew1_op.id LEFT OUTER JOIN
                      dbo._scale ON dbo.ew1_wazenia.id_waga = dbo._scale.id";
            FixView("V_mags_wazenie", local_sql);

           

            // Every join is a left join from ew1_trans_wystapienie, so each transaction is listed,
            // with NULL names where a store, type, contractor, scale or operator row does not
            // exist. It reads id_zlecenie and id_trans_wyst_Fk, which FixFields adds.
            local_sql =
 @"CREATE VIEW [dbo].[V_EW1_TRANS_WYST]
AS
SELECT     dbo.ew1_trans_wystapienie.id, dbo.ew1_trans_wystapienie.data_startu, dbo.ew1_trans_wystapienie.symbol_wyst_tranz, dbo.ew1_trans_wystapienie.data_zakoncz, 
                      dbo.ew1_op.sImie_nazw, dbo._scale.sName, dbo.ew1_kontrahenci.nazwa AS Kontrah, dbo.ew1_trans_typy.symbol AS Typ_symbol, 
                      dbo.ew1_trans_typy.opis AS TypOpis, dbo.ew1_magazyny_info.nazwa AS Zrodlo, ew1_magazyny_info_2.nazwa AS Cel, dbo.ew1_trans_wystapienie.id_zlecenie, 
                      dbo.ew1_trans_wystapienie.id_trans_wyst_Fk
FROM         dbo.ew1_trans_wystapienie LEFT OUTER JOIN
                      dbo.ew1_magazyny_info AS ew1_magazyny_info_2 ON dbo.ew1_trans_wystapienie.cel = ew1_magazyny_info_2.id LEFT OUTER JOIN
                      dbo.ew1_magazyny_info ON dbo.ew1_trans_wystapienie.zrodlo = dbo.ew1_magazyny_info.id LEFT OUTER JOIN
                      dbo.ew1_trans_typy ON dbo.ew1_trans_wystapienie.typ = dbo.ew1_trans_typy.id LEFT OUTER JOIN
                      dbo.ew1_kontrahenci ON dbo.ew1_trans_wystapienie.id_kontr = dbo.ew1_kontrahenci.id LEFT OUTER JOIN
                      dbo._scale ON dbo.ew1_trans_wystapienie.id_wagi = dbo._scale.id LEFT OUTER JOIN
                      dbo.ew1_op ON dbo.ew1_trans_wystapienie.id_operatora = dbo.ew1_op.id

";
            FixView("V_EW1_TRANS_WYST", local_sql);

            // Here Masa is divided by 1000 only when jedn equals "kg." exactly, including the dot.
            // Every join is a left join from ew1_wazenia, so no weighing is dropped for lack of a
            // related row.
            local_sql =
@"CREATE VIEW [dbo].[V_EW1_WAZENIA]
AS
SELECT     dbo.ew1_wazenia.id, dbo.ew1_wazenia.id_trans_wystapienia, dbo.ew1_wazenia.data_czas, dbo.ew1_towary.nazwa AS Towar, dbo._scale.sName AS Waga, 
                      dbo.ew1_wazenia.masa_jednostkowa AS [Masa Jedn], dbo.ew1_towary.nazwa_dl AS [Nazwa Towaru], dbo.ew1_towary.jedn AS Jednostka, dbo.ew1_wazenia.sztuk, 
                      dbo.ew1_op.sImie_nazw AS Operator, dbo.ew1_kontrahenci.nazwa_dl AS Kontrahent_dl, dbo.ew1_kontrahenci.nazwa AS Kontrahent, 
                      ew1_magazyny_info_1.nazwa AS Zrodlo, dbo.ew1_magazyny_info.nazwa AS Cel, dbo.ew1_wazenia.kod_serii, dbo.ew1_wazenia.cena_dnia, 
                      dbo.ew1_wazenia.rabat_kwotowo, dbo.ew1_wazenia.pole_cbs, dbo.ew1_wazenia.platforma_nr, dbo.ew1_wazenia.uboj_klasyfikacja, 
                      dbo.ew1_wazenia.uboj_otluszczenie, dbo.ew1_wazenia.uboj_klasa, dbo.ew1_wazenia.uboj_tatuaz, dbo.ew1_wazenia.data_przyjecia_wydania, 
                      dbo.ew1_wazenia.temperatura, dbo.ew1_wazenia.data_prz , 
                      CASE dbo.ew1_towary.jedn WHEN 'kg.' THEN dbo.ew1_wazenia.masa_calkowita / 1000 ELSE dbo.ew1_wazenia.masa_calkowita END AS Masa
FROM         dbo.ew1_wazenia LEFT OUTER JOIN
                      dbo.ew1_magazyny_info ON dbo.ew1_wazenia.cel = dbo.ew1_magazyny_info.id LEFT OUTER JOIN
                      dbo.ew1_magazyny_info AS ew1_magazyny_info_1 ON dbo.ew1_wazenia.zrodlo = ew1_magazyny_info_1.id LEFT OUTER JOIN
                      dbo.ew1_kontrahenci ON dbo.ew1_wazenia.id_kontrah = dbo.ew1_kontrahenci.id LEFT OUTER JOIN
                      dbo.ew1_op ON dbo.ew1_wazenia.id_operator = dbo.ew1_op.id LEFT OUTER JOIN
                      dbo._scale ON dbo.ew1_wazenia.id_waga = dbo._scale.id LEFT OUTER JOIN
                      dbo.ew1_towary ON dbo.ew1_wazenia.id_towar = dbo.ew1_towary.id";
            FixView("V_EW1_WAZENIA", local_sql);

            // rec_op and rec_towary present ew1_op and ew1_towary under the column names the
            // recipe tables use. Columns with no source are filled with the constant 1.
            local_sql=
                @"CREATE VIEW [dbo].[rec_op]
AS
SELECT     id AS kod, sKod AS identyf, sImie_nazw AS imie_nazwisko, grupa AS id_grupy, haslo, 1 AS wagowy
FROM         dbo.ew1_op
";
            FixView("rec_op", local_sql);

            local_sql=
                @"CREATE VIEW [dbo].[rec_towary]
AS
SELECT     id AS kod, nazwa, jedn AS jednostka, 1 AS nr_zasobnika, masa_jednostkowa AS masa_jedn, sKod AS sym_surowca, 1 AS wystepuje_w_dowazce, 1 AS rework, 
                      1 AS towar_tara, 1 AS kod_kreskowy, 1 AS kulinaria_sww_kod
FROM         dbo.ew1_towary";
            FixView("rec_towary", local_sql);

   
            local_sql =
    @"CREATE VIEW [dbo].[V_N_REC_RECEPTURA]
AS
SELECT     id, nazwa, data_utw, ladowana_do_wagi, archiwalna
FROM         dbo.rec_receptury
";

            FixView("V_N_REC_RECEPTURA", local_sql);

            // Inner joins to ew1_towary and rec_receptury leave out components whose product or
            // recipe row does not exist. The scale is a left join, so a component without one
            // still appears, with a NULL sName.
            local_sql =
@"CREATE VIEW [dbo].[V_N_REC_RECEPTURA_SKLADNIK]
AS
SELECT     dbo.rec_skladniki_receptury.id, dbo.rec_skladniki_receptury.nr_receptury, dbo.rec_receptury.nazwa, dbo.rec_skladniki_receptury.kod_towaru, 
                      dbo.ew1_towary.nazwa AS towar_nazwa, dbo.rec_skladniki_receptury.ilosc, dbo.rec_skladniki_receptury.jednostka, dbo._scale.sName, 
                      dbo.rec_skladniki_receptury.nrwagi, dbo.rec_skladniki_receptury.kolejnosc_nawazania, dbo.rec_skladniki_receptury.progdolny, 
                      dbo.rec_skladniki_receptury.progorny, dbo.rec_skladniki_receptury.pomin_na_wadze
FROM         dbo.rec_skladniki_receptury INNER JOIN
                      dbo.ew1_towary ON dbo.rec_skladniki_receptury.kod_towaru = dbo.ew1_towary.id INNER JOIN
                      dbo.rec_receptury ON dbo.rec_skladniki_receptury.nr_receptury = dbo.rec_receptury.id LEFT OUTER JOIN
                      dbo._scale ON dbo.rec_skladniki_receptury.nrwagi = dbo._scale.id
";
            FixView("V_N_REC_RECEPTURA_SKLADNIK", local_sql);

            local_sql =
@"CREATE VIEW [dbo].[V_REC_ZLECENIE_SZCZEGOLY]
AS
SELECT     dbo.ew1_towary.nazwa_dl, dbo.ew1_towary.jedn, dbo.rec_szczegoly_zlecenia.id_zlecenia, dbo.rec_szczegoly_zlecenia.ilosc_oczekiwana, 
                      dbo.rec_szczegoly_zlecenia.ilosc_zwazona_br, dbo.rec_szczegoly_zlecenia.ilosc_zwazona_nt, dbo.rec_szczegoly_zlecenia.tara, 
                      dbo.rec_szczegoly_zlecenia.korekta, dbo.rec_szczegoly_zlecenia.nr_serii_surowca, dbo.rec_szczegoly_zlecenia.nr_dostawy, dbo.rec_szczegoly_zlecenia.wykonal, 
                      dbo.rec_szczegoly_zlecenia.uwagi, dbo.rec_szczegoly_zlecenia.kolejnosc_nawazania, dbo.rec_szczegoly_zlecenia.progdolny, 
                      dbo.rec_szczegoly_zlecenia.progorny, dbo.rec_szczegoly_zlecenia.HX_status, dbo.rec_szczegoly_zlecenia.pomin_na_wadze, 
                      dbo.rec_szczegoly_zlecenia.jednostka
FROM         dbo.ew1_towary INNER JOIN
                      dbo.rec_szczegoly_zlecenia ON dbo.ew1_towary.id = dbo.rec_szczegoly_zlecenia.kod_surowca
";
            FixView("V_REC_ZLECENIE_SZCZEGOLY", local_sql);

            local_sql =
@"CREATE VIEW [dbo].[V_REC_ZLECENIE]
AS
SELECT     nr_zlecenia, nazwa, ilosc, data_wystawienia, wystawil, uwagi, id
FROM         dbo.rec_zlecenia
";
            FixView("V_REC_ZLECENIE", local_sql);


            // Lists the weighings linked to an order line through
            // ew1_wazenia.zlecenie_rec_szczegoly_id. The inner joins leave out a weighing whose
            // product, operator or scale row does not exist.
            local_sql =
@"CREATE VIEW [dbo].[V_REC_ZLECENIE_SZCZEGOLY_WAZENIA]
AS
SELECT     dbo.ew1_wazenia.id AS id_waz, dbo.ew1_wazenia.zlecenie_rec_szczegoly_id, dbo.ew1_towary.nazwa AS nazwaTow, dbo.ew1_op.sImie_nazw, dbo._scale.sName, 
                      dbo.ew1_wazenia.data_czas, dbo.ew1_wazenia.masa_calkowita, dbo.ew1_wazenia.kod_serii, dbo.ew1_wazenia.receptura_kod, dbo.ew1_wazenia.receptura_seria, 
                      dbo.ew1_towary.jedn
FROM         dbo.rec_szczegoly_zlecenia INNER JOIN
                      dbo.ew1_wazenia ON dbo.rec_szczegoly_zlecenia.id = dbo.ew1_wazenia.zlecenie_rec_szczegoly_id INNER JOIN
                      dbo.ew1_towary ON dbo.ew1_wazenia.id_towar = dbo.ew1_towary.id INNER JOIN
                      dbo.ew1_op ON dbo.ew1_wazenia.id_operator = dbo.ew1_op.id INNER JOIN
                      dbo._scale ON dbo.ew1_wazenia.id_waga = dbo._scale.id";
            FixView("V_REC_ZLECENIE_SZCZEGOLY_WAZENIA", local_sql);

            // The inner join to ew1_zlecenie_status means an order whose status is NULL or has no
            // row there is not listed. Crew, contractor and both stores are optional left joins.
            local_sql =
@"CREATE VIEW [dbo].[RS_V_ZLECENIA_SIATKA_NAGLOWEK]
AS
SELECT     dbo.ew1_zlecenie.id, dbo.ew1_zlecenie.symbol_zlecenia AS Symbol, dbo.ew1_kontrahenci.nazwa AS Kontrahent, ew1_magazyny_info_2.nazwa AS Zrodlo, 
                      ew1_magazyny_info_1.nazwa AS Cel, dbo.ew1_op_brygady.nazwa AS Brygada, dbo.ew1_zlecenie.data_wyst, dbo.ew1_zlecenie.data_zakonczenia, 
                      dbo.ew1_zlecenie.wystawiajacy, dbo.ew1_zlecenie_status.nazwa AS status, dbo.ew1_zlecenie.PartiaNr, dbo.ew1_zlecenie.licznik_wazen, 
                      dbo.ew1_zlecenie_status.id AS status_id, dbo.ew1_op_brygady.id AS brygada_id, dbo.ew1_zlecenie.uwagi, dbo.ew1_zlecenie.zerowano, 
                      dbo.ew1_zlecenie.id_wagowy , dbo.ew1_zlecenie.modul
FROM         dbo.ew1_zlecenie INNER JOIN
                      dbo.ew1_zlecenie_status ON dbo.ew1_zlecenie.status = dbo.ew1_zlecenie_status.id LEFT OUTER JOIN
                      dbo.ew1_op_brygady ON dbo.ew1_zlecenie.brygada = dbo.ew1_op_brygady.id LEFT OUTER JOIN
                      dbo.ew1_kontrahenci ON dbo.ew1_zlecenie.id_kontr = dbo.ew1_kontrahenci.id LEFT OUTER JOIN
                      dbo.ew1_magazyny_info AS ew1_magazyny_info_1 ON dbo.ew1_zlecenie.cel = ew1_magazyny_info_1.id LEFT OUTER JOIN
                      dbo.ew1_magazyny_info AS ew1_magazyny_info_2 ON dbo.ew1_zlecenie.zrodlo = ew1_magazyny_info_2.id
";
            FixView("RS_V_ZLECENIA_SIATKA_NAGLOWEK", local_sql);

            // ilosc is shown divided by 1000, so 2500 appears as 2.5; the other columns pass
            // through unchanged.
            local_sql =
@"CREATE VIEW [dbo].[RS_V_ZLECENIA_SIATKA_SZCZ]
AS
SELECT     dbo.ew1_zlecenie_szcz.id_zlecenia, dbo.ew1_towary.nazwa AS TOWAR, dbo.ew1_zlecenie_szcz.ilosc / 1000 AS ilosc, dbo.ew1_zlecenie_szcz.cena, 
                      dbo.ew1_zlecenie_szcz.temperatura, dbo.ew1_zlecenie_szcz.porcja, dbo.ew1_zlecenie_szcz.id 
FROM         dbo.ew1_zlecenie_szcz INNER JOIN
                      dbo.ew1_towary ON dbo.ew1_zlecenie_szcz.id_towar = dbo.ew1_towary.id
";
            FixView("RS_V_ZLECENIA_SIATKA_SZCZ", local_sql);

        }

        #endregion
        #region KTP SP
       /// <summary>
       /// Installs the stock procedures, the recipe-order procedures and the helper functions, each
       /// dropped and recreated through FixSP or FixFunction. The MAG trigger and
       /// MAG_FILL_FROM_WAZENIA call magPut, magGet and MagsGetMags_docs_type_id.
       /// rec_zlecenie_ended calls recGetRealMasaTowWZleceniu. These objects therefore have to
       /// exist before rows are inserted into ew1_wazenia or an order is closed.
       /// </summary>
       void FixSPs()
        {
            string local_sql = "";

            // Takes stock out. If a row for the store, article and series exists, state_articles
            // drops by @value and mags_out rises by it. Otherwise a row is inserted with state
            // -@value and mags_out @value, so stock can go negative. Example: stock 500 and @value
            // 200 give 300, or -200 for a new row. History is written only when @prog is 1 and
            // @mm_mags_id is 0, so for a type 5 move only magPut's call leaves a history row.
            local_sql =
@"CREATE  PROCEDURE [dbo].[magGet] 
		-- Add the parameters for the stored procedure here
	@mags_id int,
	@articles_id int,
	@value real,
	@prog int,
	@docType int,
	@wazId bigint,
	@transId bigint,
	@mm_mags_id bigint,
    @kod_serii varchar(50) 
  
AS
BEGIN
if  @kod_serii is null 
begin 
set @kod_serii ='0'
end

declare @ile int
			select @ile = COUNT(*) FROM dbo.mags_articles  
				WHERE articles_id=@articles_id AND mags_id=@mags_id AND seria=@kod_serii
				IF @ILE>0 
				begin					
					UPDATE dbo.mags_articles set state_articles = state_articles - @value ,mags_out=mags_out + @value
					WHERE mags_id=@mags_id  and articles_id=@articles_id AND seria=@kod_serii 
				end 	
				ELSE
				begin 			
				INSERT INTO dbo.mags_articles (mags_id,articles_id,state_articles,mags_out,seria) 
				Values (@mags_id,@articles_id,-@value,@value,@kod_serii)			
				end

				if @prog =1 and @mm_mags_id=0--swr
				begin 			
				INSERT INTO dbo.mags_docs_history (mags_id,ew1_wazenia_id,ew1_trans_id,articles_id,operation_value,datetimeoper,mags_docs_type_id,program_type,mm_mags_id)
				values (@mags_id,@wazId,@transId,@articles_id,@value,getdate(),@docType,@prog,@mm_mags_id)

				end

END";
            FixSP("magGet",local_sql);

            // Puts stock in. An existing row gains @value in state_articles and in mags_in; ISNULL
            // covers rows first created by magGet, which leaves mags_in NULL. Otherwise a new row
            // starts with @value in both columns. Unlike magGet it does not replace a NULL
            // @kod_serii, so callers pass a series. History is written whenever @prog is 1, for
            // transfers too, with @mm_mags_id set.
            local_sql =
                @"CREATE PROCEDURE  [dbo].[magPut] 
	-- Add the parameters for the stored procedure here
	@mags_id int,
	@articles_id int,
	@value real,
	@prog int,
	@docType int,
	@wazId bigint,
	@transId bigint,
	@mm_mags_id bigint,
	@kod_serii varchar(50)	
AS
BEGIN
declare @ile int
			select @ile = COUNT(*) FROM dbo.mags_articles  
				WHERE articles_id=@articles_id AND mags_id=@mags_id  AND seria=@kod_serii 
				IF @ILE>0 
				begin					
					UPDATE dbo.mags_articles set state_articles = state_articles + @value ,mags_in=ISNULL(mags_in,0) + @value
					WHERE mags_id=@mags_id  and articles_id=@articles_id AND seria=@kod_serii  
				end 	
				ELSE
				begin 			
				INSERT INTO dbo.mags_articles (mags_id,articles_id,state_articles,mags_in,seria) 
				Values (@mags_id,@articles_id,@value,@value,@kod_serii)			
				end
				if @prog =1 --swr
				begin 			
				INSERT INTO dbo.mags_docs_history (mags_id,ew1_wazenia_id,ew1_trans_id,articles_id,operation_value,datetimeoper,mags_docs_type_id,program_type,mm_mags_id)
				values (@mags_id,@wazId,@transId,@articles_id,@value,getdate(),@docType,@prog,@mm_mags_id)

				end

END";
            FixSP("magPut",local_sql);

            // Posts an already stored weighing to stock by its id. It follows the same steps as
            // the MAG trigger but reads the row from ew1_wazenia instead of inserted. An unknown
            // id leaves @transid NULL, so the procedure returns without changes. Running it for a
            // weighing the trigger has already posted changes the stock a second time.
            local_sql =
                @"CREATE  PROCEDURE [dbo].[MAG_FILL_FROM_WAZENIA] 
		-- Add the parameters for the stored procedure here
		@wazId bigint
	
AS

BEGIN

declare @wazDataCzas DateTime;
Declare @wazzrodlo int;
Declare @wazcel int;
Declare @wazid_towar int ;
Declare @wazmasa_calkowita real ;

Declare @transid bigint ;
Declare @mm_mags_id bigint ;
Declare @mags_id bigint ;
Declare @kod_serii varchar(50) ;



Select @wazDataCzas = data_czas,@wazid_towar=id_towar,@wazmasa_calkowita=masa_calkowita,
@wazzrodlo=zrodlo,@wazcel=cel,@kod_serii=kod_serii,@transid=   id_trans_wystapienia
from ew1_wazenia where id= @wazId

if  @kod_serii is null 
begin 
set @kod_serii ='0'
end


declare @docType int ;
set @docType = dbo.MagsGetMags_docs_type_id(@wazzrodlo,@wazcel)

 if @transid is null or @transid=0  return 
if @docType<>5 --rozne od mm
SET @mm_mags_id=0
else
SET @mm_mags_id =@wazcel 
 
if @docType=1 or @docType=3-- PZ Przyjęcie na magazyn PW Przychód wewnętrzny
Exec dbo.magPut
@mags_id= @wazcel,@articles_id= @wazid_towar,@value =@wazmasa_calkowita,
@prog=1,@wazId=@wazid,@transId=@transid,@docType=@docType,@mm_mags_id=@mm_mags_id,@kod_serii=@kod_serii


if @docType=2 or @docType=4-- WZ Wydanie z magazynu RW Rozchód wewnętrzny
Exec dbo.magGet
@mags_id= @wazzrodlo,@articles_id= @wazid_towar,@value =@wazmasa_calkowita,
@prog=1,@wazId=@wazid,@transId=@transid,@docType=@docType,@mm_mags_id=@mm_mags_id,@kod_serii=@kod_serii

if @docType=5 -- MM
begin 
Exec dbo.magPut
@mags_id= @wazcel,@articles_id= @wazid_towar,@value =@wazmasa_calkowita,
@prog=1,@wazId=@wazid,@transId=@transid,@docType=@docType,@mm_mags_id=@mm_mags_id,@kod_serii=@kod_serii

Exec dbo.magGet
@mags_id= @wazzrodlo,@articles_id= @wazid_towar,@value =@wazmasa_calkowita,
@prog=1,@wazId=@wazid,@transId=@transid,@docType=@docType,@mm_mags_id=@mm_mags_id,@kod_serii=@kod_serii
end




END";
            FixSP("MAG_FILL_FROM_WAZENIA",local_sql);

            #region REC

            // Inserts a transaction with data_startu set to the server time and returns its new
            // identity through @newId. SCOPE_IDENTITY ignores identities generated by triggers on
            // the table.
            local_sql =
@"CREATE PROCEDURE [dbo].[ew1_create_trans_wystapienie]
@symbol_wyst_tranz	varchar(50),
@id_operatora int,
@id_wagi int,
@id_kontr int,
@typ int,
@zrodlo int,
@cel int,
@id_zlec int,
@newId bigint output
	
AS
BEGIN
insert into dbo.ew1_trans_wystapienie (data_startu,symbol_wyst_tranz,id_operatora,id_wagi,id_kontr,typ,zrodlo,cel,id_zlecenie)
values (getdate(), @symbol_wyst_tranz,@id_operatora,@id_wagi,@id_kontr,@typ,@zrodlo,@cel,@id_zlec)

 SELECT @newId=SCOPE_IDENTITY()


END";
            FixSP("ew1_create_trans_wystapienie", local_sql);

            // Deletes every detail line of an order. rec_create_szcz_zlecenia calls it first, so
            // regenerating an order replaces its lines instead of adding to them.
            local_sql =
@"CREATE PROCEDURE [dbo].[rec_drop_szcz_zlecenia]
	-- Add the parameters for the stored procedure here
	@numer_zl bigint
AS
BEGIN
	-- SET NOCOUNT ON added to prevent extra result sets from
	-- interfering with SELECT statements.
	SET NOCOUNT ON;

    delete from dbo.rec_szczegoly_zlecenia where id_zlecenia=@numer_zl
	
END";
            FixSP("rec_drop_szcz_zlecenia",local_sql);

            // Rebuilds an order's lines from a recipe. After deleting the old lines, it walks the
            // recipe's components with a cursor and inserts one line per component. Each line gets
            // the product's name and unit from ew1_towary and the order's zrodlo. The component
            // quantity goes into both ilosc_oczekiwana and ilosc_oczekiwana_default. A recipe
            // without components leaves the order with no lines.
            local_sql =
@"CREATE PROCEDURE [dbo].[rec_create_szcz_zlecenia]
	@zlecenie_id   bigint,
	@rec_id   bigint
AS
BEGIN

exec dbo.rec_drop_szcz_zlecenia @zlecenie_id

declare @kod_towaru bigint,@zrodlo bigint ,@nrwagi bigint,@faza varchar(50) ,@kolejnosc_nawazania bigint ,@pomin_na_wadze bigint 
declare @ilosc real,@progdolny real,@progorny real
declare @nazwa_surowca varchar(100),@jedn varchar(10)
DECLARE @my_cursor CURSOR
SET @my_cursor = CURSOR  FOR

select  kod_towaru,ilosc,nrwagi,kolejnosc_nawazania,progdolny,progorny,pomin_na_wadze,faza
from dbo.rec_skladniki_receptury
where nr_receptury=@rec_id

OPEN @my_cursor 

--PETLA INSERTOW DO ew_zlecenia_pod_pods_pracownika
FETCH NEXT FROM @my_cursor 
	INTO @kod_towaru,@ilosc,@nrwagi,@kolejnosc_nawazania,@progdolny,@progorny,@pomin_na_wadze,@faza


WHILE @@FETCH_STATUS = 0
  BEGIN
	select @nazwa_surowca=nazwa,@jedn=jedn from dbo.ew1_towary where id=@kod_towaru
	select @zrodlo=zrodlo from dbo.rec_zlecenia where id=@zlecenie_id
	insert into dbo.rec_szczegoly_zlecenia (id_zlecenia,Nazwa_Surowca,jednostka,kod_surowca,ilosc_oczekiwana,ilosc_oczekiwana_default,kolejnosc_nawazania,progdolny,progorny,pomin_na_wadze,faza,zrodlo)
	values (@zlecenie_id,@nazwa_surowca,@jedn,@kod_towaru,@ilosc,@ilosc,@kolejnosc_nawazania,@progdolny,@progorny,@pomin_na_wadze,@faza,@zrodlo)

	FETCH NEXT FROM @my_cursor 
	INTO @kod_towaru,@ilosc,@nrwagi,@kolejnosc_nawazania,@progdolny,@progorny,@pomin_na_wadze,@faza

  END

CLOSE @my_cursor
-- KONIEC PETLA INSERTOW DO ew_zlecenia_pod_pods_pracownika



    -- Insert statements for procedure here

END";
            FixSP("rec_create_szcz_zlecenia",local_sql);

            // Rescales an order: each line's expected quantity becomes its default times @mnoznik,
            // rounded to three decimals, and the order's ilosc is set to @mnoznik. The base is
            // always the default, so calls do not compound: 2.5 with multiplier 2 gives 5.000, and
            // a later call with 3 gives 7.500, not 15. Rounding example: 0.3333 × 3 = 0.9999,
            // stored as 1.000.
            local_sql =
@"CREATE PROCEDURE [dbo].[rec_przelicz_szcz_zlecenia]
	@zlecenie_id   bigint,
	@mnoznik real
AS
BEGIN

declare @id bigint
declare @ilosc_oczekiwana_default real
	DECLARE @my_cursor CURSOR
SET @my_cursor = CURSOR  FOR


select id,ilosc_oczekiwana_default
from dbo.rec_szczegoly_zlecenia
where id_zlecenia=@zlecenie_id
OPEN @my_cursor 

--PETLA INSERTOW DO ew_zlecenia_pod_pods_pracownika
FETCH NEXT FROM @my_cursor 
	INTO @id,@ilosc_oczekiwana_default


WHILE @@FETCH_STATUS = 0
  BEGIN
	update dbo.rec_szczegoly_zlecenia set ilosc_oczekiwana=@ilosc_oczekiwana_default * @mnoznik 
	where id=@id

update dbo.rec_szczegoly_zlecenia set ilosc_oczekiwana=round(ilosc_oczekiwana,3)
	where id=@id

	FETCH NEXT FROM @my_cursor 
	INTO @id,@ilosc_oczekiwana_default

  END

CLOSE @my_cursor
 update dbo.rec_zlecenia set ilosc = @mnoznik where id=@zlecenie_id  

END";
            FixSP("rec_przelicz_szcz_zlecenia",local_sql);

            // Copies a recipe. The new rec_receptury row gets 'Copy of ' plus the old name, the
            // current date and the same Id_towar_wynik, and @@identity links the copied components
            // to it. Each component is copied with its unit read again from ew1_towary, not taken
            // from the source component.
            local_sql =
@"CREATE PROCEDURE [dbo].[rec_copy_recepture] 
	@rec_id   bigint
AS
BEGIN
-- budowanie nowej receptury 
declare @old_nazwa varchar(100)
declare @Id_towar_wynik bigint


select @old_nazwa= nazwa,@Id_towar_wynik =Id_towar_wynik from dbo.rec_receptury where id = @rec_id

set @old_nazwa='Copy of ' + @old_nazwa
declare @new_id_rec bigint

insert into dbo.rec_receptury (nazwa,data_utw,Id_towar_wynik)
values (@old_nazwa,getdate(),@Id_towar_wynik)
select @new_id_rec=@@identity


declare @kod_towaru bigint,@zrodlo bigint ,@nrwagi bigint,@faza varchar(50) ,@kolejnosc_nawazania bigint ,@pomin_na_wadze bigint 
declare @ilosc real,@progdolny real,@progorny real
declare @nazwa_surowca varchar(100),@jedn varchar(10)
DECLARE @my_cursor CURSOR
SET @my_cursor = CURSOR  FOR
	select  kod_towaru,ilosc,nrwagi,kolejnosc_nawazania,progdolny,progorny,pomin_na_wadze,faza
from dbo.rec_skladniki_receptury
where nr_receptury=@rec_id
OPEN @my_cursor 

FETCH NEXT FROM @my_cursor 
	INTO @kod_towaru,@ilosc,@nrwagi,@kolejnosc_nawazania,@progdolny,@progorny,@pomin_na_wadze,@faza
WHILE @@FETCH_STATUS = 0
  BEGIN
	select @jedn=jedn from dbo.ew1_towary where id=@kod_towaru
	insert into dbo.rec_skladniki_receptury 
(nr_receptury,kod_towaru,ilosc,nrwagi,kolejnosc_nawazania,progdolny,progorny,pomin_na_wadze,faza,jednostka)
	values (@new_id_rec,@kod_towaru,@ilosc,@nrwagi,@kolejnosc_nawazania,@progdolny,@progorny,@pomin_na_wadze,@faza,@jedn)

	FETCH NEXT FROM @my_cursor 
	INTO @kod_towaru,@ilosc,@nrwagi,@kolejnosc_nawazania,@progdolny,@progorny,@pomin_na_wadze,@faza

  END

CLOSE @my_cursor
END";
            FixSP("rec_copy_recepture",local_sql);

            // Closes a recipe order by writing one summary weighing. Its mass is the net weighed
            // total from recGetRealMasaTowWZleceniu, the product is the order's Id_towar_wynik or
            // 0, and the operator is wystawil. zrodlo is 0, cel is the order's target and
            // masa_z_reki is 1. The scale comes from an earlier weighing of the order, or is 1 if
            // there is none. With zrodlo 0 and a non-zero cel, MAG sees type 1 and adds the mass
            // to that store when the order has a transaction.
            local_sql =
@"CREATE PROCEDURE [dbo].[rec_zlecenie_ended]
	@zlecenie_id   bigint
	
AS
BEGIN


declare @suma_wazen_w_zleceniu real
set @suma_wazen_w_zleceniu=dbo.recGetRealMasaTowWZleceniu (@zlecenie_id)
declare @id_trans_wystapienia int
declare @id_towar int
declare @id_operator int
declare @cel int
declare @id_waga int

select @id_waga=id_waga from dbo.ew1_wazenia where zlecenie_rec_id=@zlecenie_id

select @id_trans_wystapienia=id_trans,@id_towar=Id_towar_wynik,@id_operator=wystawil,@cel=cel
from dbo.rec_zlecenia where id=@zlecenie_id

if @id_towar is null set @id_towar=0


insert into dbo.ew1_wazenia (id_trans_wystapienia,data_czas, id_towar,id_waga,
id_operator,masa_calkowita,cel,zrodlo,zlecenie_rec_id,masa_z_reki)
values (@id_trans_wystapienia,getdate(),@id_towar,ISNULL(@id_waga,1),@id_operator,
@suma_wazen_w_zleceniu,@cel,0,@zlecenie_id,1)
END";
            FixSP("rec_zlecenie_ended",local_sql);

            local_sql =
@"CREATE PROCEDURE [dbo].[rec_zlecenieSkladnik_ended]
	@zlecenie_id   bigint,
    @skladnik_id   bigint
	
AS
BEGIN
declare @a int
END
";
            FixSP("rec_zlecenieSkladnik_ended", local_sql);
            #endregion

           #region NEW FUNCTIONS

           // Maps source and target stores to a document type. Source 0 with a target gives 1, a
           // source with target 0 gives 2, and both non-zero give 5. When both are 0 the result
           // stays NULL.
           local_sql =
@"CREATE FUNCTION [dbo].[MagsGetMags_docs_type_id] 
(
	@zrodlo bigint,
	@cel bigint
)
RETURNS int
AS
BEGIN
	-- Declare the return variable here
	DECLARE @ResultVar int


	if @zrodlo=0 and @cel<>0
		set @ResultVar=1 	--PZ
	
	if @zrodlo<>0 and @cel=0
		set @ResultVar=2 	--WZ

	if @zrodlo<>0 and @cel<>0
		set @ResultVar=5 	--MM


	-- Add the T-SQL statements to compute the return value here
	--SELECT <@ResultVar, sysname, @Result> = <@Param1, sysname, @p1>

	-- Return the result of the function
	RETURN @ResultVar

END";
           FixFunction("MagsGetMags_docs_type_id", local_sql);

           // Totals the expected quantity of an order's lines. Lines whose jednostka is 'kg' are
           // multiplied by 1000, others are taken as they are, and the sum is divided by 1000.
           // Example: 2.5 kg plus 300 in another unit gives (2500 + 300) / 1000 = 2.8. An order
           // without lines gives 0.
           local_sql =
@"CREATE FUNCTION [dbo].[recGetMasaZlecenia] 
(
	@zlecenie_id   bigint
)
RETURNS real
AS
BEGIN
declare @jedn varchar(10)
declare @masa_tmp real
declare @masa real
set @masa=0

DECLARE @my_cursor CURSOR
SET @my_cursor = CURSOR  FOR
select  jednostka,ilosc_oczekiwana
from dbo.rec_szczegoly_zlecenia
where id_zlecenia=@zlecenie_id


OPEN @my_cursor 

--PETLA INSERTOW DO ew_zlecenia_pod_pods_pracownika
FETCH NEXT FROM @my_cursor 
	INTO @jedn,@masa_tmp
WHILE @@FETCH_STATUS = 0
  BEGIN
	if @jedn='kg'
		set @masa=@masa+@masa_tmp*1000
	else
		set @masa=@masa+@masa_tmp

	FETCH NEXT FROM @my_cursor 
	INTO @jedn,@masa_tmp

  END

CLOSE @my_cursor
	RETURN @masa/1000


END";
           FixFunction("recGetMasaZlecenia", local_sql);


           // Same conversion as recGetMasaZlecenia, but over ilosc_oczekiwana_default and only for
           // the lines of one product.
           local_sql =
@"CREATE FUNCTION [dbo].[recGetMasaTowWZleceniu]
(
	-- Add the parameters for the function here
	@zlecenie_id   bigint,
	@tow_id   bigint
)
RETURNS real
AS
BEGIN
	declare @jedn varchar(10)
declare @masa_tmp real
declare @masa real

set @masa=0

DECLARE @my_cursor CURSOR
SET @my_cursor = CURSOR  FOR
select  jednostka,ilosc_oczekiwana_default
from dbo.rec_szczegoly_zlecenia
where id_zlecenia=@zlecenie_id and kod_surowca=@tow_id


OPEN @my_cursor 

--PETLA INSERTOW DO ew_zlecenia_pod_pods_pracownika
FETCH NEXT FROM @my_cursor 
	INTO @jedn,@masa_tmp
WHILE @@FETCH_STATUS = 0
  BEGIN
	if @jedn='kg'
		set @masa=@masa+@masa_tmp*1000
	else
		set @masa=@masa+@masa_tmp

	FETCH NEXT FROM @my_cursor 
	INTO @jedn,@masa_tmp

  END

CLOSE @my_cursor
	RETURN @masa/1000

END";
           FixFunction("recGetMasaTowWZleceniu", local_sql);
           // Same conversion over ilosc_oczekiwana_default for every line of the order. An order
           // without lines gives 0.
           local_sql =
@"CREATE FUNCTION [dbo].[recGetDefMasaZlecenia] 
(
	@zlecenie_id   bigint
)
RETURNS    real
AS
BEGIN
	declare @jedn varchar(10)
declare @masa_tmp real
declare @masa real
set @masa=0

DECLARE @my_cursor CURSOR
SET @my_cursor = CURSOR  FOR
select  jednostka,ilosc_oczekiwana_default
from dbo.rec_szczegoly_zlecenia
where id_zlecenia=@zlecenie_id


OPEN @my_cursor 

--PETLA INSERTOW DO ew_zlecenia_pod_pods_pracownika
FETCH NEXT FROM @my_cursor 
	INTO @jedn,@masa_tmp
WHILE @@FETCH_STATUS = 0
  BEGIN
	if @jedn='kg'
		set @masa=@masa+@masa_tmp*1000
	else
		set @masa=@masa+@masa_tmp

	FETCH NEXT FROM @my_cursor 
	INTO @jedn,@masa_tmp

  END

CLOSE @my_cursor
	RETURN @masa/1000

END
";
           FixFunction("recGetDefMasaZlecenia", local_sql);


           // Sums the net weighed quantity ilosc_zwazona_nt with the same 'kg' × 1000 step, but
           // returns the total without dividing by 1000: 1.2 kg plus 150 gives 1350.
           // rec_zlecenie_ended stores this figure as masa_calkowita. A NULL quantity on any line
           // makes the running sum NULL from that line on.
           local_sql =
@"CREATE FUNCTION [dbo].[recGetRealMasaTowWZleceniu]
(
	-- Add the parameters for the function here
	@zlecenie_id   bigint
)
RETURNS real
AS
BEGIN
	declare @jedn varchar(10)
declare @masa_tmp real
declare @masa real

set @masa=0

DECLARE @my_cursor CURSOR
SET @my_cursor = CURSOR  FOR
select  jednostka,ilosc_zwazona_nt
from dbo.rec_szczegoly_zlecenia
where id_zlecenia=@zlecenie_id


OPEN @my_cursor 

--PETLA INSERTOW DO ew_zlecenia_pod_pods_pracownika
FETCH NEXT FROM @my_cursor 
	INTO @jedn,@masa_tmp
WHILE @@FETCH_STATUS = 0
  BEGIN
	if @jedn='kg'
		set @masa=@masa+@masa_tmp*1000
	else
		set @masa=@masa+@masa_tmp

	FETCH NEXT FROM @my_cursor 
	INTO @jedn,@masa_tmp

  END

CLOSE @my_cursor
	RETURN @masa

END";
           FixFunction("recGetRealMasaTowWZleceniu", local_sql);

           // Reads the integer sValue of the _scale_config row named 'waga_ubojowa_nr' whose id
           // equals the given number. It returns NULL when there is no such row.
           local_sql =
           @"CREATE FUNCTION [dbo].[GetNumerUbojowyWagi]
(
	
	@nr_waga int
)
RETURNS int
AS
BEGIN
declare @sValue int
	-- Return the result of the function

select @sValue=sValue from dbo._scale_config
where sName='waga_ubojowa_nr' and id=@nr_waga
	RETURN @sValue

END";
           FixFunction("GetNumerUbojowyWagi", local_sql);

           // Returns data_czas of a weighing with the given tag whose scale number from
           // GetNumerUbojowyWagi is 2. With several matches the variable keeps the value of one of
           // them; with none the result is NULL.
           local_sql =
          @"CREATE FUNCTION [dbo].[UbojniaGetDataUboju]
(	
	@nr_kolczyk varchar(20)
)
RETURNS datetime
AS
BEGIN
declare @datauboju datetime
	-- Return the result of the function

select @datauboju=data_czas from dbo.ew1_wazenia 
where nr_kolczyk=@nr_kolczyk  and dbo.GetNumerUbojowyWagi(id_waga)=2
	RETURN @datauboju

END";
           FixFunction("UbojniaGetDataUboju", local_sql);

           // Same lookup as UbojniaGetDataUboju but for masa_calkowita, with the scale number
           // passed in instead of fixed at 2.
           local_sql =
        @"CREATE FUNCTION [dbo].[UbojniaGetMasa]
(	
	@nr_kolczyk varchar(20),@nr_ubojowy_wagi int
)
RETURNS real
AS
BEGIN
declare @masa real
	-- Return the result of the function

select @masa=masa_calkowita from dbo.ew1_wazenia 
where nr_kolczyk=@nr_kolczyk  and dbo.GetNumerUbojowyWagi(id_waga)=@nr_ubojowy_wagi
	RETURN @masa

END";
           FixFunction("UbojniaGetMasa", local_sql);

           #endregion

        }
        #endregion

    }
}
