/*
 * Tests for the wheel event's reward tables, saved progress, redeem and address-form branches,
 * avatar cache and release switches. The tests run against the game through the GameTest base.
 * Clear followed by Start stands in for a restart, so saved state can be read back. Output
 * collects the messages the game shows, and the tests search it for prompt text.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Qarth;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SydaTia.Game.Tests
{
    /// <summary>
    /// The rules and branches the jobs rest on: tables, saved data, redeem and address branches,
    /// the avatar cache and the release switches.
    /// </summary>
    public class RuleTests : GameTest
    {
        [Fact]
        public void TablesLookUpRowsAndDrawByWeightFromEachDaysList()
        {
            Assert.Null(TDWheelActivityRewardTable.GetData(99));
            Assert.Equal("wheel_address_4", TDWheelActivityRewardTable.GetData(4).serverKey);
            // Level 1 rows come back in table order, as the twelve consecutive ids 13 through 24.
            Assert.Equal(Enumerable.Range(13, 12), TDWheelActivityTable.GetRewardsByLevel(1).Select(r => r.id));

            TDWheelActivity firstSpin = TDWheelActivityTable.GetRewardsByLevel(0)[0];
            // A thousand draws make the weighting visible. Every day-0 draw must fall in 4..8, and
            // 7 must be drawn more often than 8.
            int[] firstDay = Enumerable.Range(0, 1000).Select(i => firstSpin.GetRandomReward(0)).ToArray();
            Assert.Subset(new[] { 4, 5, 6, 7, 8 }.ToHashSet(), firstDay.ToHashSet());
            Assert.True(firstDay.Count(r => r == 7) > firstDay.Count(r => r == 8));
            // A later day draws from a different list, so reward 3 can appear on day 30 even
            // though day 0 never gives it.
            Assert.Contains(3, Enumerable.Range(0, 1000).Select(i => firstSpin.GetRandomReward(30)));
        }

        [Fact]
        public void WheelLevelIsTheRedeemedCountCappedAtTheTablesHighest()
        {
            // No redeemed rows gives step 0. Two redeemed rows give step 1, the highest level the
            // table fills in the first test.
            Assert.Equal(0, TSingleton<RewardStepControl>.S.GetActivityStep());
            Data.AddRedeemItemData(7, "1575158400");
            Data.AddRedeemItemData(8, "1575158400");
            Assert.Equal(1, TSingleton<RewardStepControl>.S.GetActivityStep());
        }

        [Fact]
        public void ProgressIsSavedWhenDirtyAndOnQuitAndLoadedAtTheNextStart()
        {
            Data.AddCount();
            Data.AddItem(2, 3);
            // One frame after the changes must be enough for the dirty save to land before the
            // simulated restart.
            Application.RunFrame(0.05f);
            Clear();
            Start();
            Assert.Equal(1, Data.count);
            Assert.Equal(3, Data.GetDataByID(2).piece);

            Data.AddRedeemItemData(7, "1575158400");
            // Quit has to save on its own, because no frame runs between adding the redeem row and
            // the restart.
            Application.Quit();
            Clear();
            Start();
            Assert.Equal(7, Data.lstRedeemData.Single().id);
        }

        [Fact]
        public void NewDayResetsTheSpinsAndNewEventWindowClearsTheFragments()
        {
            Data.AddCount();
            Data.AddItem(2, 3);
            // A stale day makes CheckTime reset the spin count but keep fragments, since the
            // window is unchanged.
            Data.saveDay = "2019-11-28";
            Data.CheckTime();
            Assert.Equal(0, Data.count);
            Assert.Equal(3, Data.GetDataByID(2).piece);

            // A different window string makes CheckTime treat it as a new event and drop every
            // fragment. A later AddItem without a count then adds one piece.
            Data.saveWindow = "2019-1-1,2019-1-7";
            Data.CheckTime();
            Assert.Empty(Data.lstItemData);
            Data.AddItem(2);
            Assert.Equal(1, Data.lstItemData.Single().piece);
        }

        [Fact]
        public void EventDaysCountFromTheWindow()
        {
            // Before any window is open the remaining-day count is negative. The opened window
            // leaves 5 days with 1 already passed.
            Assert.True(Data.GetRemainDay() < 0);
            OpenEventWindow();
            Assert.Equal(5, Data.GetRemainDay());
            Assert.Equal(1, Data.GetPassDay());
        }

        [Fact]
        public void RedeemButtonIsOffBelowPieceNumAndSoldOutStockStopsTheRedeem()
        {
            // 29 pieces is one short of what reward 1 needs, so the button is off. The 30th piece
            // turns it on and swaps its sprite.
            Data.AddItem(1, 29);
            WheelRedeemItem row = UI.OpenTopPanel(WheelActUIID.ActivityRedeemPanel, null).GetComponentsInChildren<WheelRedeemItem>()[0];
            Button button = Find<Button>(row, "m_Btn");
            Assert.False(button.enabled);
            Assert.Equal("gn_duihuan_wufa", button.GetComponent<Image>().sprite.name);

            Data.AddItem(1, 1);
            Assert.True(button.enabled);
            Assert.Equal("gn_duihuan_liji", button.GetComponent<Image>().sprite.name);

            // With the prize stock sold out, the click only shows the sold-out prompt and never
            // opens the address panel.
            SellOut("wheel_prize_1");
            button.onClick.Invoke();
            Assert.Contains("已被抢兑一空，下次早点兑换", Output.ToString());
            Assert.Null(Open<WheelActivityAddressPanel>());
        }

        [Fact]
        public void AddressFormChecksTheFieldsTheCoinsAndTheStock()
        {
            Data.AddItem(1, 30);
            AbstractPanel form = UI.OpenTopPanel(WheelActUIID.AddressPanel, null, TDWheelActivityRewardTable.GetData(1));
            Find<InputField>(form, "m_InputName").text = "张三";
            Find<InputField>(form, "m_InputPhone").text = "13800000000";
            // The name and phone are filled but the address is empty, so the form stops at the
            // input check.
            Click(form, "m_BtnOK");
            Assert.Contains("请检查输入", Output.ToString());

            Find<InputField>(form, "m_InputAddress").text = "北京市海淀区";
            // At 999 coins the redeem fails and nothing is deducted. At 1000 coins it gets past
            // the coin check and stops at the stock check instead.
            DataClassHandler<CreditLocalData>.data.coins = 999;
            Click(form, "m_BtnOK");
            Assert.Contains("金币不足", Output.ToString());
            Assert.Equal(999, DataClassHandler<CreditLocalData>.data.coins);

            DataClassHandler<CreditLocalData>.data.coins = 1000;
            SellOut("wheel_prize_1");
            Click(form, "m_BtnOK");
            Assert.Contains("已被抢兑一空，下次早点兑换", Output.ToString());
            // The failed stock check leaves coins, all 30 pieces and the redeem list untouched.
            Assert.Equal(1000, DataClassHandler<CreditLocalData>.data.coins);
            Assert.Equal(30, Data.GetDataByID(1).piece);
            Assert.Empty(Data.lstRedeemData);
        }

        [Fact]
        public void AvatarIsDownloadedOnceThenLoadedFromDisk()
        {
            using var server = new ImageServer();
            CacheImageMgr cache = TSingleton<CacheImageMgr>.S;
            Image image = new GameObject("avatar").AddComponent<Image>();
            cache.SetIcon(image, server.Url);
            Assert.Equal("3x2", image.sprite.name);
            // The cache file is named by the URL's hash code plus ".png". The second load below
            // reads that file, so the server still counts one request.
            Assert.True(cache.IsExistTexture(server.Url.GetHashCode() + ".png"));

            RawImage rawImage = new GameObject("avatar").AddComponent<RawImage>();
            cache.SetWechatHeadIcon(rawImage, server.Url);
            Assert.Equal(3, rawImage.texture.width);
            Assert.Equal(1, server.Requests);

            cache.SetWechatHeadIcon(image, "");
            // An empty URL and a URL the server cannot serve both leave the earlier sprite in
            // place, and no file is written for the failed URL.
            cache.SetIcon(image, server.Url.Replace("avatar", "missing"));
            Assert.Equal("3x2", image.sprite.name);
            Assert.False(cache.IsExistTexture(server.Url.Replace("avatar", "missing").GetHashCode() + ".png"));

            cache.SetGamelibsIcon(image);
            Assert.Equal("gamelibs_default_icon", image.sprite.name);
        }

        [Fact]
        public void FacebookAvatarFromTheCacheKeepsTheStoredPlayerName()
        {
            string icon = "http://graph.facebook.com/42/picture?type=large";
            // The PNG is written where the Facebook picture URL for id 42 would be cached, so the
            // avatar loads from disk without a request.
            File.WriteAllBytes(TSingleton<CacheImageMgr>.S.GetPathByName(icon.GetHashCode() + ".png"), ImageServer.Png);
            PlayerPrefs.SetString("fb_record_login_player_name", "Tom");
            Image image = new GameObject("avatar").AddComponent<Image>();

            TSingleton<CacheImageMgr>.S.SetFBHeadIcon(image, "42");
            Assert.Equal("3x2", image.sprite.name);
            Assert.Equal("Tom", PlayerPrefs.GetString("fb_record_login_player_name"));
        }

        [Fact]
        public void AvatarWidgetShowsTheStoredUserAgainOnEachFetch()
        {
            using var server = new ImageServer();
            CreditLocalData user = DataClassHandler<CreditLocalData>.data;
            user.nickname = "小明";
            user.m_Avatar = server.Url;
            // Activating the loaded prefab fills in the stored nickname and downloads the stored
            // avatar.
            GameObject widget = Resources.Load<GameObject>("CacheImageCtrl");
            widget.AddComponent<Image>();
            widget.SetActive(true);
            Assert.Equal("小明", Text(widget.transform, "m_VxName"));
            Assert.Equal("3x2", widget.GetComponent<Image>().sprite.name);

            user.nickname = "小红";
            user.m_Avatar = null;
            // Each fetch event redraws the name from the stored user even when the avatar is now
            // null.
            TSingleton<EventSystem>.S.Send(CreditEventID.OnCreditUserInfoFetched);
            Assert.Equal("小红", Text(widget.transform, "m_VxName"));
        }

        [Fact]
        public void AndroidIdComesFromTheDeviceAndLitJsonMapsTheFields()
        {
            Assert.NotEmpty(TSingleton<AndroidMgr>.S.GetAndroidID());
            TSingleton<AndroidMgr>.S.test();
            Assert.Contains("clas.test01  =  test01111", Output.ToString());
        }

        [Fact]
        public void ClosedPacketIsTheOnlineFlagOrElseTheAuditFlag()
        {
            var onOff = new HttpOnOff();
            Assert.False(onOff.IsClosePacket());
            onOff.IsAuditVersion = true;
            Assert.True(onOff.IsClosePacket());

            // The private fields are set by reflection. The online flag alone overrides the audit
            // flag, and then only the packet flag decides.
            typeof(HttpOnOff).GetField("m_IsOnLineVersion", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(onOff, true);
            Assert.False(onOff.IsClosePacket());
            typeof(HttpOnOff).GetField("m_IsClosePacket", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(onOff, true);
            Assert.True(onOff.IsClosePacket());
        }
    }
}
