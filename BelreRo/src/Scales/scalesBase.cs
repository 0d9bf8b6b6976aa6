using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using BelreRo;
using System.Data.Odbc;




namespace BelreRo.Scales
{
    /// <summary>
    /// Klasa do obsługi wag
    /// </summary>
    public class scalesBase
    {
        /// <summary>
        /// Zwraca nazwe na podstawie id wagi
        /// </summary>
        /// <param name="id">id wagi</param>
        /// <returns>string zawierajacy nazwe</returns>
        public static string GetName(long id)
        {
            string zwrot;
            DataAccess da = new DataAccess();
            SqlDataReader dr = da.GetDataReader(CnnString.Get(), "SELECT sName FROM  dbo._scale WHERE id =" + id);
            // Only the first row is used, and an unknown id gives the text NO SCALE instead of
            // throwing.
            if (dr.HasRows)
            {
                dr.Read();
                zwrot = dr.GetValue(0).ToString();
            }
            else
                zwrot = "NO SCALE";


            // The reader is closed on both paths before returning.
            dr.Close();
            return zwrot;
        }
    }
}
