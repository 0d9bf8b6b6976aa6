/*
 * Checks how ViewerFunctions arranges the children of an MDI form. Children are either tiled at
 * their own size or placed as four equal quarters whose height depends on the ALEX_Height-X
 * message row. MdiForm gives each test a 500 by 600 container with four 200 by 100 children.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BelreRo.Viewer;
using Xunit;

namespace BelreRo.Tests
{
    public class ViewerTests
    {
        private static Form MdiForm()
        {
            var form = new Form { IsMdiContainer = true, Width = 500, Height = 600 };
            for (int i = 0; i < 4; i++)
                new Form { MdiParent = form, Width = 200, Height = 100 };
            return form;
        }

        [Fact]
        public void ChildrenAreTiledByTheirSize()
        {
            using (Form form = MdiForm())
            {
                ViewerFunctions.ustawNaFormatce(form);
                // Children keep their 200 by 100 size and fill a two-column grid, left to right
                // and then downward.
                Assert.Equal(new[] { new Point(0, 0), new Point(200, 0), new Point(0, 100), new Point(200, 100) },
                    form.MdiChildren.Select(c => c.Location).ToArray());
            }
        }

        [Fact]
        public void FourWindowsFillTheQuartersBelowTheHeightSetting()
        {
            SampleDatabase.Ensure();
            SampleDatabase.Run("DELETE FROM dbo.ew1_komunikaty WHERE klucz = 'ALEX_Height-X'");
            SampleDatabase.Run("INSERT INTO dbo.ew1_komunikaty (klucz, tekst) VALUES ('ALEX_Height-X', '60')");
            using (Form form = MdiForm())
            {
                ViewerFunctions.ustawNaFormatceCztery(form, 4);
                // With the height setting at 60, each quarter is 232 wide and 270 high.
                Assert.Equal(new[] { new Rectangle(0, 0, 232, 270), new Rectangle(232, 0, 232, 270),
                    new Rectangle(0, 270, 232, 270), new Rectangle(232, 270, 232, 270) },
                    form.MdiChildren.Select(c => c.Bounds).ToArray());

                SampleDatabase.Run("DELETE FROM dbo.ew1_komunikaty WHERE klucz = 'ALEX_Height-X'");
                // Without the row the quarters shrink to 250 high, so the fourth child starts at
                // 250.
                ViewerFunctions.ustawNaFormatceCztery(form, 4);
                Assert.Equal(new Rectangle(232, 250, 232, 250), form.MdiChildren[3].Bounds);
            }
        }
    }
}
