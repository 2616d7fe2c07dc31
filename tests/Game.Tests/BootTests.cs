// The start: boot to the Home screen on an empty data folder, and a second start on the same folder.
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class BootTests
    {
        [Fact]
        public void BootReachesHomeAndASecondStartGetsTheSaveBack()
        {
            string userID;
            string dataPath;
            using (var game = new GameSession())
            {
                dataPath = game.DataPath;
                userID = Managers.Authentication.UserID;
                Assert.False(string.IsNullOrEmpty(userID));
                Assert.Contains("screen: Home", game.Show());
                Assert.True(TownController.HasInstance);
                game.AssertNoErrors();

                Managers.Item.AddUserItem(ServiceItemData.ITEM_GOLD, 1234);
            }

            using (var game = new GameSession(dataPath))
            {
                Assert.Equal(userID, Managers.Authentication.UserID);
                Assert.True(Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GOLD) >= 1234);
            }
        }
    }
}
