/*
 * Looks up single columns of base articles in dbo.ew1_towary, and symbols of rows in
 * dbo.ew_zlecenia_pod and dbo.ew_zlecenia, by id, code or name. Every method is static and builds
 * its own SQL text by concatenation. Most run it through a new DataAccess reader, read only the
 * first row, close the reader and return a value. A missing row gives a sentinel: "NO ARTICLE" for
 * text, 0 for the id and -1 for numbers. GetIdTowarBazowyFromZlecenie chains into GetCode, so a
 * code can be resolved from an order id in one call.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using log4net;

using BelreRo;

#region artykuly

namespace BelreRo.Articles
{
    /// <summary>
    /// Wszelkie operacje na artykulach (towarach bazowych)
    /// </summary>
    public class Article
    {
        int id = 0;
        string skod = "";

        /// <summary>
        /// Doubles each single quote so the value can be placed between the quotes of the
        /// string-keyed queries below. Null becomes an empty string instead of throwing on Replace.
        /// </summary>
        private static string Escape(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// zwrot jedn miary
        /// </summary>
        public static string GetJm(long id)
        {
            DataAccess da = new DataAccess();
            // Unlike the other lookups, this hands the query to GetFieldFromDB, so what it returns
            // for a missing id depends on that method rather than on a "NO ARTICLE" sentinel here.
            string zap = "SELECT jedn FROM  dbo.ew1_towary WHERE id =" + id;

            return da.GetFieldFromDB(zap);
        }

        /// <summary>
        /// Zwraca symbol podzlecenia na podstawie podanego id 
        /// </summary>
        /// <param name="idPodzlecenia">ID podzlecenia z tablicy [dbo].[ew_zlecenia_pod]</param>
        public static string GetZlecenieName(long idPodzlecenia)
        {
            string zwrot = "";
            DataAccess da = new DataAccess();
            // The id is a long and is appended as digits, so no quoting is needed for numeric
            // keys.
            SqlDataReader dr = da.GetDataReader(CnnString.Get(), "SELECT symbol FROM  dbo.ew_zlecenia_pod WHERE id =" + idPodzlecenia);
            // Only the first matching row is read. Callers detect a missing symbol by comparing
            // with "NO ARTICLE", the same sentinel the article lookups use.
            if (dr.HasRows)
            {
                dr.Read();
                zwrot = dr.GetValue(0).ToString();
            }
            else
                zwrot = "NO ARTICLE";
            dr.Close();
            return zwrot;
        }
        
        /// <summary>
        /// Zwraca nazwę na podstawie podanego id
        /// </summary>
        /// <param name="id">Id towaru bazowego</param>
        /// <returns>Nazwa towaru bazowego</returns>
        public static string GetName(long id)
        {
            string zwrot = "";
            DataAccess da = new DataAccess();
            // Same read-first-row-or-sentinel pattern as GetZlecenieName, applied to the nazwa
            // column.
            SqlDataReader dr = da.GetDataReader(CnnString.Get(), "SELECT nazwa FROM  dbo.ew1_towary WHERE id =" + id);
            if (dr.HasRows)
            {
                dr.Read();
                zwrot = dr.GetValue(0).ToString();
            }
            else
                zwrot = "NO ARTICLE";
            dr.Close();
            return zwrot;
        }
        /// <summary>
        /// Zwraca nazwę na podstawie podanego kodu towaru bazowego
        /// </summary>
        /// <param name="skod">Kod towaru bazowego</param>
        /// <returns>Nazwa towaru bazowego</returns>
        public static string GetName(string skod)
        {
            string zwrot = "";
            DataAccess da = new DataAccess();
            // The code is escaped before it is quoted, so a code such as O'K is sent as 'O''K'.
            SqlDataReader dr = da.GetDataReader(CnnString.Get(), "SELECT nazwa FROM  dbo.ew1_towary WHERE skod ='" + Escape(skod) + "'");
            if (dr.HasRows)
            {
                dr.Read();
                zwrot = dr.GetValue(0).ToString();
            }
            else
                zwrot = "NO ARTICLE";
            dr.Close();
            return zwrot;
        }

        /// <summary>
        /// Zwraca  kodzik na podstawie podanego id towaru bazowego
        /// </summary>
        /// <param name="id">Id towaru bazowego</param>
        /// <returns>Kod towaru bazowego</returns>
        public static string GetSkod(long id)
        {
            string zwrot = "";
            DataAccess da = new DataAccess();
            // Runs the same query as GetCode, so both methods return identical results for any id.
            SqlDataReader dr = da.GetDataReader(CnnString.Get(), "SELECT skod FROM  dbo.ew1_towary WHERE id =" + id);
            if (dr.HasRows)
            {
                dr.Read();
                zwrot = dr.GetValue(0).ToString();
            }
            else
                zwrot = "NO ARTICLE";
            dr.Close();
            return zwrot;
        }
        /// <summary>
        /// Zwraca  id na podstawie podanego kodzika towaru bazowego
        /// </summary>
        /// <param name="sKod">Skod towaru bazowego</param>
        public static long GetId(string sKod)
        {
            // 0 is the not-found value, so callers must treat 0 as "no article" rather than as a
            // real id.
            long zwrot = 0;
            DataAccess da = new DataAccess();
            SqlDataReader dr = da.GetDataReader(CnnString.Get(), "SELECT id FROM  dbo.ew1_towary WHERE skod ='" + Escape(sKod) + "'");
            if (dr.HasRows)
            {
                dr.Read();
                // The boxed value is unboxed straight to long, so the id column must come back
                // from the reader as a 64-bit integer.
                zwrot = (long)dr.GetValue(0);
            }
            else
                zwrot = 0;
            dr.Close();
            return zwrot;
        }
        
        /// <summary>
        /// Zwraca  kodzik na podstawie podanego id towaru bazowego
        /// </summary>
        /// <param name="id">Id towaru bazowego</param>
        /// <returns>Kod towaru bazowego</returns>
        public static string GetCode(long id)
        {
            string zwrot = "";
            DataAccess da = new DataAccess();
            SqlDataReader dr = da.GetDataReader(CnnString.Get(), "SELECT skod FROM  dbo.ew1_towary WHERE id =" + id);
            if (dr.HasRows)
            {
                dr.Read();
                zwrot = dr.GetValue(0).ToString();
            }
            else
                zwrot = "NO ARTICLE";
            dr.Close();
            return zwrot;
        }

        /// <summary>
        /// Zwraca skod towaru bazowego na podstawie id z ew_zlecenia
        /// </summary>
        /// <param name="id">Id z ew_zlecenia</param>
        public static string GetIdTowarBazowyFromZlecenie(long id)
        {
            string zwrot = "";
            DataAccess da = new DataAccess();
            // Two steps: read the base article id from the order row, then resolve it to a code
            // through GetCode. "NO ARTICLE" can come from either step, so a missing order and a
            // missing article look the same to the caller.
            SqlDataReader dr = da.GetDataReader(CnnString.Get(), "select id_towar_bazowy from dbo.ew_zlecenia where id=" + id);
            if (dr.HasRows)
            {
                dr.Read();
                zwrot = GetCode(Convert.ToInt64(dr.GetValue(0)));
            }
            else
                zwrot = "NO ARTICLE";
            dr.Close();
            return zwrot;
        }

        /// <summary>
        /// zwraca Pg
        /// </summary>
        /// <param name="id">Id towaru bazowego</param>
        /// <returns>Pg towaru</returns>
        public static double GetPg(long id)
        {
            double zwrot = 0.0;
            DataAccess da = new DataAccess();
            SqlDataReader dr = da.GetDataReader(CnnString.Get(), "SELECT max FROM  dbo.ew1_towary WHERE id =" + id);
            if (dr.HasRows)
            {
                dr.Read();
                try
                {
                    zwrot = Convert.ToDouble(dr.GetValue(0)); 
                }
                catch
                {
                    zwrot =   0.0;
                }
            }
            else
                zwrot = -1;
                
            dr.Close();
            return zwrot;
        }

        public static double GetNominal(long id)
        {
            double zwrot = 0.0;
            DataAccess da = new DataAccess();
            // Follows the same scheme as GetPg for masa_jednostkowa: -1 means no row, and 0.0
            // means an unconvertible or NULL value.
            SqlDataReader dr = da.GetDataReader(CnnString.Get(), "SELECT masa_jednostkowa FROM  dbo.ew1_towary WHERE id =" + id);
            if (dr.HasRows)
            {
                dr.Read();
                try
                {
                    zwrot = Convert.ToDouble(dr.GetValue(0));
                }
                catch
                {
                    zwrot = 0.0;
                }
            }
            else
                zwrot = -1;

            dr.Close();
            return zwrot;
        }
        /// <summary>
        /// Zwraca pd
        /// </summary>
        /// <param name="id">Id towaru bazowego</param>
        /// <returns>PD towaru</returns>
        public static double GetPd(long id)
        {
            double zwrot = 0.0;
            DataAccess da = new DataAccess();
            // Follows the same scheme as GetPg for the min column. For example, an existing
            // article with min NULL gives 0.0, while id 999999 with no row gives -1.
            SqlDataReader dr = da.GetDataReader(CnnString.Get(), "SELECT min FROM  dbo.ew1_towary WHERE id =" + id);
            if (dr.HasRows)
            {
                dr.Read();
                try
                {
                    zwrot = Convert.ToDouble(dr.GetValue(0));
                }
                catch
                {
                    zwrot = 0.0;
                }
            }
            else
                zwrot = -1;
            dr.Close();
            return zwrot;
        }

        /// <summary>
        /// Sprawdza czy istnieje towar o w podanym kodzie
        /// </summary>
        /// <param name="skod">KOD ref towaru</param>
        public static bool ExistCode(string skod)
        {
            DataAccess da = new DataAccess();
            // Only HasRows is checked, so duplicates still give true. The reader is closed on both
            // branches before returning.
            SqlDataReader dr = da.GetDataReader(CnnString.Get(), "SELECT sKod FROM ew1_towary  WHERE skod ='" + Escape(skod) + "'");
            if (dr.HasRows)
            {
                dr.Close();
                return true;
            }
            else
            {
                dr.Close();
                return false;
            }
        }
        /// <summary>
        /// Sprawdza czy istnieje towar o podanej nazwie
        /// </summary>
        /// <param name="skod">Nazwa towaru</param>
        public static bool ExistName(string skod)
        {
            DataAccess da = new DataAccess();
            // Despite its name, the parameter is compared against the nazwa column, so this tests
            // for an article name, not a code.
            SqlDataReader dr = da.GetDataReader(CnnString.Get(), "SELECT sKod FROM ew1_towary  WHERE nazwa ='" + Escape(skod) + "'");
            if (dr.HasRows)
            {
                dr.Close();
                return true;
            }
            else
            {
                dr.Close();
                return false;
            }
        }
    }
}
#endregion
