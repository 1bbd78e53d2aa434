using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Xunit;
using Zalleren.Net2.Utils;

namespace Zalleren.Net2.UserImageVerification.Tests
{
    /// <summary>
    /// The door viewer's choice of photo, name and event line for an event the poller raises
    /// (DoorViewer.UpdateUI, private). The form is the real one built by its own designer code; only
    /// its constructor's connect and log-in are skipped (no server here), and the user lookup goes
    /// through Net2Operations.GetUser to the database stand-in.
    /// </summary>
    [Collection("database")]
    public class DoorViewerTests : IClassFixture<UserDatabase>
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        private readonly UserDatabase _database;

        public DoorViewerTests(UserDatabase database)
        {
            _database = database;
            _database.User = null;
            _database.UserLookups = 0;
            DataProvider.ConnectionString = database.ConnectionString;
            var descriptions = (Dictionary<int, string>)typeof(DoorViewer).GetField("_eventDescriptions", Private).GetValue(null);
            descriptions[20] = "Access permitted";
        }

        private static byte[] Photo()
        {
            using (var photo = new Bitmap(3, 5))
            using (var png = new MemoryStream())
            {
                photo.Save(png, ImageFormat.Png);
                return png.ToArray();
            }
        }

        private static DoorViewer Show(Net2Event e)
        {
            var viewer = (DoorViewer)FormatterServices.GetUninitializedObject(typeof(DoorViewer));
            typeof(Form).GetConstructor(Type.EmptyTypes).Invoke(viewer, null);
            typeof(DoorViewer).GetMethod("InitializeComponent", Private).Invoke(viewer, null);
            // Shown, as in the program, so Visible tells what the viewer shows. Its Load handler stops
            // (and logs) at the poller the skipped constructor would have made, before the door list.
            viewer.Show();
            typeof(DoorViewer).GetMethod("UpdateUI", Private).Invoke(viewer, new object[] { e });
            return viewer;
        }

        private static T Control<T>(DoorViewer viewer, string name) => (T)typeof(DoorViewer).GetField(name, Private).GetValue(viewer);

        private static Net2Event Event(int userId, int cardNumber, short eventType = 20) =>
            new Net2Event { Address = 1234, UserId = userId, CardNumber = cardNumber, EventType = eventType, EventDateTime = new DateTime(2024, 3, 1, 9, 30, 0) };

        [Fact]
        public void UserEventShowsTheUsersPhotoNameAndEvent()
        {
            _database.User = Tuple.Create(9, "Ann Smith", Photo());

            using (var viewer = Show(Event(9, 555)))
            {
                var photo = Control<PictureBox>(viewer, "pbUser");
                Assert.Equal(new Size(3, 5), photo.Image.Size);
                Assert.True(photo.Visible);
                Assert.Equal("Ann Smith", Control<Label>(viewer, "lblName").Text);
                Assert.True(Control<Label>(viewer, "lblName").Visible);
                Assert.EndsWith(" - Access permitted", Control<Label>(viewer, "lblEvent").Text);
            }
        }

        [Fact]
        public void UserWithoutPhotoShowsTheSilhouetteAndName()
        {
            _database.User = Tuple.Create(9, "Ann Smith", (byte[])null);

            using (var viewer = Show(Event(9, 555)))
            {
                Assert.Equal(new Size(16, 16), Control<PictureBox>(viewer, "pbUser").Image.Size);
                Assert.Equal("Ann Smith", Control<Label>(viewer, "lblName").Text);
                Assert.True(Control<Label>(viewer, "lblName").Visible);
            }
        }

        [Theory]
        [InlineData(0, 555, 1)]   // card without a user id: looked up, no user found
        [InlineData(0, 0, 0)]     // no user, no card: no lookup
        public void EventWithoutAUserShowsTheSilhouetteAndNoName(int userId, int cardNumber, int lookups)
        {
            using (var viewer = Show(Event(userId, cardNumber, 42)))
            {
                var photo = Control<PictureBox>(viewer, "pbUser");
                Assert.Equal(new Size(16, 16), photo.Image.Size);
                Assert.True(photo.Visible);
                Assert.False(Control<Label>(viewer, "lblName").Visible);
                Assert.EndsWith(" - <Event Type: 42>", Control<Label>(viewer, "lblEvent").Text);
                Assert.Equal(lookups, _database.UserLookups);
            }
        }
    }
}
