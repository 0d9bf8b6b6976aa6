/*
 * Arranges the MDI child windows of a given form. ustawNaFormatce tiles every child in rows, using
 * the first child's width and height as the cell size for all of them. ustawNaFormatceCztery
 * resizes the first four children into a two-by-two grid filling the form. Both do nothing when
 * the form has no children.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using log4net;

using BelreRo;

namespace BelreRo.Viewer
{
    public class ViewerFunctions
    {
        /// <summary>
        /// Moves children but never resizes them. Children of different sizes can overlap or leave
        /// gaps, because the positions come from child 0 only.
        /// </summary>
        public static void ustawNaFormatce(Form form1)
        {
            if (form1.MdiChildren.Length == 0)
                return;
            int szerokoscMain;
            int szerokoscChild;

            int wysokoscChild;
            int ileWPoziomie;
            int poczatekX;
            int poczatekY;

            szerokoscMain = form1.Width;
            szerokoscChild = form1.MdiChildren[0].Width;
            wysokoscChild = form1.MdiChildren[0].Height;

            // Integer division gives how many cells fit per row. With a 1000-wide form and
            // 300-wide children it is 3, so children go to x = 0, 300 and 600 and then wrap. A
            // first child with zero width makes this division throw.
            ileWPoziomie = szerokoscMain / szerokoscChild;

            poczatekX = 0;
            poczatekY = 0;
            for (int i = 0; i < form1.MdiChildren.Length; i++)
            {
                form1.MdiChildren[i].Left = poczatekX * szerokoscChild;
                form1.MdiChildren[i].Top = poczatekY * wysokoscChild;
                poczatekX++;
                // When no cell fits (ileWPoziomie is 0), this is true after every child, so each
                // child lands at x = 0 on its own row.
                if (poczatekX > ileWPoziomie - 1)
                {
                    poczatekX = 0;
                    poczatekY++;
                }
            }
        }

        public static void ustawNaFormatceCztery(Form form1, int ilewag)
        {
            #region pozycja
            if (form1.MdiChildren.Length == 0)
                return;

            // Vertical space to leave out of the height split. It stays 100 when the message value
            // cannot be converted to an integer.
            int wysTop = 100;
            try
            {
                wysTop = Convert.ToInt32(BelreRo.MESSAGES.Message.Get("ALEX_Height-X"));
            }
            catch
            {

            }

            // Example: a 1235 by 900 form with wysTop 100 gives cells 600 wide and 400 high.
            int szerokosc = (form1.Width - 35) / 2;

            int wysokosc = (form1.Height - wysTop)/2;

            // Each child is placed in its own try. With fewer than four children, the out-of-range
            // index is swallowed and the remaining quadrants stay empty. Children past index 3 are
            // never touched.
            try
            {
                form1.MdiChildren[0].Left = 0;
                form1.MdiChildren[0].Top = 0;
                form1.MdiChildren[0].Width = szerokosc;
                form1.MdiChildren[0].Height = wysokosc;
            }
            catch
            { }

            try
            {
                form1.MdiChildren[1].Left = szerokosc;
                form1.MdiChildren[1].Top = 0;
                form1.MdiChildren[1].Width = szerokosc;
                form1.MdiChildren[1].Height = wysokosc;
            }
            catch
            { }

            try
            {
                form1.MdiChildren[2].Left = 0;
                form1.MdiChildren[2].Top = wysokosc;
                form1.MdiChildren[2].Width = szerokosc;
                form1.MdiChildren[2].Height = wysokosc;
            }
            catch
            { }

            try
            {
                form1.MdiChildren[3].Left = szerokosc;
                form1.MdiChildren[3].Top = wysokosc;
                form1.MdiChildren[3].Width = szerokosc;
                form1.MdiChildren[3].Height = wysokosc;
            }
            catch
            { }
            #endregion
        }
    }
}
