/*
 * Exercises the gadget layer on its own: the display rule parser, the column table, pair table and
 * image gadgets fed with DataEntity values, the key lookup in ContainerGadget, and the main
 * controller's frame building. The parser reports frames and gadgets through its two events in the
 * order it meets them, so the first test's list indexes and casts depend on that order in the rule
 * at TestData.DisplayPath. The third test writes a changed copy of that rule and calls the
 * non-public CreateGadgetFrame by reflection. It resets App.Frame before and after, so other tests
 * start with a fresh window.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using TalbeNia.Controller;
using TalbeNia.Shared;
using TalbeNia.Shared.Gadget;
using TalbeNia.View;
using Xunit;

namespace TalbeNia.Tests
{
    public class GadgetTests
    {
        /// <summary>
        /// Builds the smallest DataEntity a gadget reads: the sender address, the protocol ID and
        /// the boxed value.
        /// </summary>
        private static DataEntity Entity(int sender, string id, object data)
        {
            DataEntity entity = new DataEntity();
            entity.SenderAddress = sender;
            entity.ID = id;
            entity.Data = data;
            return entity;
        }

        [Fact]
        public void DisplayRuleParsesIntoFramesAndGadgetsWhoseEntitiesTakeValues()
        {
            App.Start();
            List<GadgetFrame> frames = new List<GadgetFrame>();
            List<GadgetBase> gadgets = new List<GadgetBase>();
            DisplayRuleParser parser = new DisplayRuleParser();
            parser.GadgetFrameCreated += (s, e) => frames.Add(e.Content);
            parser.GadgetCreated += (s, e) => gadgets.Add(e.Content);

            Assert.True(parser.Parse(TestData.DisplayPath));

            Assert.Equal(new[] { "IndoorFrame", "OutdoorFrame", "SystemFrame" }, frames.Select(f => f.ID));
            Assert.Equal("Indoor units", frames[0].Title);
            Assert.Equal(760, frames[0].Width);
            // Each cast throws InvalidCastException if the rule yields gadgets in another order,
            // so a reordered rule fails the test here.
            ColumnTableGadget indoor = (ColumnTableGadget)gadgets[0];
            ColumnTableGadget outdoor = (ColumnTableGadget)gadgets[1];
            PairTableGadget details = (PairTableGadget)gadgets[2];
            ImageGadget summary = (ImageGadget)gadgets[3];
            Assert.Same(frames[1], details.ParentFrame);

            // A unit gets a row only in the table whose address range holds it.
            indoor.AddDeviceRow(new DeviceUnit(5, 0, "IndoorUnit"));
            outdoor.AddDeviceRow(new DeviceUnit(5, 0, "IndoorUnit"));
            // Unit 201, given 200 as its second argument, lands in the outdoor table and shows
            // "01", just as unit 5 with 0 shows "05"; the first cell is two digits.
            outdoor.AddDeviceRow(new DeviceUnit(201, 200, "OutdoorUnit"));
            Assert.Equal(1, indoor.DataSource.Rows.Count);
            Assert.Equal("05", indoor.DataSource.Rows[0][0]);
            Assert.Equal("01", outdoor.DataSource.Rows[0][0]);

            indoor.UpdateDataEntity(Entity(5, "CK0003", 24.0));
            // Address 6 has no row in the indoor table, so this value is dropped: the row count
            // stays 1 and row 0 keeps 24.
            indoor.UpdateDataEntity(Entity(6, "CK0003", 18.0));
            indoor.UpdateDataEntity(Entity(5, "#COMM_SND_5", 3.0));
            // The double 24.0 is shown with its unit as "24℃", while the 3.0 sent under
            // "#COMM_SND_5" lands in column 10 and reads "3".
            Assert.Equal("24℃", indoor.DataSource.Rows[0][3].ToString());
            Assert.Equal("3", indoor.DataSource.Rows[0][10].ToString());

            details.UpdateDataEntity(Entity(200, "OHGV", (short)1));
            // In the pair table the short 1 for OHGV reads back as "True" in row 4, value column
            // 1.
            Assert.Equal("True", details.DataSource.Rows[4][1].ToString());

            bool redrawn = false;
            // Single throws unless exactly one factor of the image carries that protocol ID.
            FactorInfo count = summary.FactorInfos.Cast<FactorInfo>().Single(f => f.ProtocolID == "#IndoorUnit");
            count.PropertyChanged += (s, e) => redrawn = true;
            summary.UpdateDataEntity(Entity(5, "#IndoorUnit", 2.0));
            Assert.Equal("2", count.Value.ToString());
            // The flag shows that setting the value through UpdateDataEntity also raised
            // PropertyChanged on the factor.
            Assert.True(redrawn);
        }

        [Fact]
        public void GadgetFindsAnEntityByItsOwnKeyOnly()
        {
            // Two keys whose texts share a hash code.
            Dictionary<int, DisplayKEY> byHash = new Dictionary<int, DisplayKEY>();
            DisplayKEY key = null, other = null;
            // Worked example: i runs 0 to 63 as addresses 0 to 63 with text "T0", then 64 gives
            // address 0 with "T1". TryGetValue leaves other null while the hash is new, so the
            // loop ends at the first key whose hash an earlier key already has, and other is that
            // earlier key.
            for (int i = 0; other == null; i++)
            {
                key = new DisplayKEY(i % 64, "T" + i / 64);
                if (!byHash.TryGetValue(key.GetHashCode(), out other)) byHash.Add(key.GetHashCode(), key);
            }
            ContainerGadget gadget = new ContainerGadget();
            gadget.AddGadgetValueEntity(new GadgetEntity(other));
            GadgetEntity found;

            // A freshly built key with the same address and ID is found, so lookup compares
            // values, not references; the colliding key shares the hash but is not matched.
            Assert.True(gadget.GetValueEntity(new DisplayKEY(other.DeviceAddr, other.ProtocolID), out found));
            Assert.False(gadget.GetValueEntity(key, out found));
            Assert.False(key.Equals(key.ToString()));
            Assert.False(key.Equals(null));
        }

        [Fact]
        public void AFrameWithATableBeforeAnImageShowsTheTableAndTheImageOnATab()
        {
            App.Start();
            // The shipped rule, its system frame given the outdoor table before its image.
            string shipped = File.ReadAllText(TestData.DisplayPath);
            int start = shipped.IndexOf("<TableGadget Layout=\"Top\">");
            // The length runs from start to the end of the closing tag, so the tag is included: a
            // start of 100 with "</TableGadget>" at 400 gives 314 characters.
            string table = shipped.Substring(start, shipped.IndexOf("</TableGadget>", start) + "</TableGadget>".Length - start);
            string rule = Path.Combine(TestData.NewFolder(), "mixed.dsp");
            // Replace puts the copied table before each "<ImageGadget>" in the text.
            File.WriteAllText(rule, shipped.Replace("<ImageGadget>", table + "<ImageGadget>"));

            // The main window builds the frame's pane and its gadgets as the display service has it.
            MethodInfo createFrame = typeof(MainController).GetMethod("CreateGadgetFrame", BindingFlags.NonPublic | BindingFlags.Instance);
            DisplayRuleParser parser = new DisplayRuleParser();
            // Only SystemFrame is handed to the controller, so the one pane looked up below can
            // only come from this frame.
            parser.GadgetFrameCreated += (s, e) => { if (e.Content.ID == "SystemFrame") createFrame.Invoke(App.Controller, new object[] { e.Content }); };
            parser.GadgetCreated += (s, e) => e.Content.ParentFrame.ChildGadgets.Add(e.Content);
            // Initialize runs before parsing and again in finally, so the extra pane does not
            // carry into later tests even when an assertion fails.
            App.Frame.Initialize();
            try
            {
                Assert.True(parser.Parse(rule));

                Panel area = ((UltraPanel)App.Frame._ultraDockManager.ControlPanes["SystemFrame"].Control).ClientArea;
                TableGadgetUI tableUI = area.Controls.OfType<TableGadgetUI>().Single();
                TabControl tabs = area.Controls.OfType<TabControl>().Single();
                Assert.Equal(new[] { "System summary" }, tabs.TabPages.Cast<TabPage>().Select(page => page.Text));
                Assert.Equal(DockStyle.Top, tableUI.Dock);
                // The table is docked at the top and the tab control must sit clear of it, not
                // overlapping inside the same client area.
                Assert.False(tabs.Bounds.IntersectsWith(tableUI.Bounds));
            }
            finally
            {
                App.Frame.Initialize();
            }
        }
    }
}
