/*
 * Drives the wheel event through its panels: each test starts from the fresh game the base class
 * builds, edits the activity data or server stock directly, presses buttons by object name, steps
 * frames with Run and checks texts, open panels and stored values. Spins only go ahead after
 * OpenEventWindow; otherwise a spin is refused after the network and daily-cap checks. Stock
 * counts are read before and after an action to show that exactly one claim or collect was
 * reported.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Qarth;
using TaurusXAdSdk.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SydaTia.Game.Tests
{
    /// <summary>
    /// The panels as UIMgr opens them from the prefab stand-in, driven through their buttons.
    /// </summary>
    public class PanelTests : GameTest
    {
        [Fact]
        public void StartLoadsTheDataPullsTheTimeAndOpensTheEntryPopup()
        {
            Assert.NotNull(Open<WheelActivityEnterPanel>());
            Assert.Single(GameObject.roots, r => r.GetComponent<HttpAppInit>() != null);
            // The server time is pulled during startup and must be within a minute of the local
            // clock.
            Assert.True(DateTime.UtcNow - TSingleton<HttpTime>.S.serverUtcTime < TimeSpan.FromMinutes(1));
            Assert.Equal("2019-12-3", Data.endTime);
            Assert.Equal(12, Data.GetRemainCount());
        }

        [Fact]
        public void EntryPopupOpensTheWheelOrCloses()
        {
            WheelActivityEnterPanel enter = Open<WheelActivityEnterPanel>();
            // The center button opens the wheel too; enter is reused after reopening, so UIMgr
            // must hand back the same panel object.
            Click(enter, "m_BtnCenter");
            Assert.Null(Open<WheelActivityEnterPanel>());
            Assert.NotNull(Open<WheelActivityPanel>());

            UI.OpenPanel(WheelActUIID.EnterPanel);
            Click(enter, "m_BtnClose");
            Assert.Null(Open<WheelActivityEnterPanel>());

            UI.OpenPanel(WheelActUIID.EnterPanel);
            UI.OnBackKeyDown();
            Assert.Null(Open<WheelActivityEnterPanel>());
        }

        [Fact]
        public void WheelShowsSpinsLeftSlotsAndPrizeCardsThatFollowTheFragments()
        {
            // AddCount uses one spin, so the counter reads 12 - 1 = 11.
            Data.AddCount();
            WheelActivityPanel wheel = OpenWheel();
            Assert.Equal("11", Text(wheel, "m_TxtCount"));

            WheelPrefeb[] slots = wheel.GetComponentsInChildren<WheelPrefeb>();
            Assert.Equal(8, slots.Length);
            Assert.Equal("蓝牙音箱", Text(slots[1], "m_TxtName"));

            // Card 4 is prize 5, whose fragments AddItem changes below; 15 complete it.
            PiecePrefab card = wheel.GetComponentsInChildren<PiecePrefab>()[4];
            Assert.Equal("蓝牙音箱", Text(card, "m_TxtName"));
            Assert.Equal("5份", Text(card, "m_TxtNum"));
            Assert.Equal("0/15", Text(card, "m_TxtPiece"));

            Data.AddItem(5, 3);
            Assert.Equal("3/15", Text(card, "m_TxtPiece"));
            // The slider shows the share collected: 3 / 15 = 0.2, compared to three decimals.
            Assert.Equal(0.2f, Find<Slider>(card, "m_SliderPiece").value, 3);

            // A destroyed wheel's card must stop following fragment changes, so its text stays
            // 3/15.
            GameObject.Destroy(wheel.gameObject);
            Data.AddItem(5);
            Assert.Equal("3/15", Text(card, "m_TxtPiece"));
        }

        [Fact]
        public void SpinChecksTheNetworkThenTheDailyCapThenTheEventEnd()
        {
            WheelActivityPanel wheel = OpenWheel();
            // 12 used spins hits the daily cap; offline, only the network message appears, so that
            // check comes first.
            Data.count = 12;
            Application.internetReachability = NetworkReachability.NotReachable;
            Click(wheel, "m_BtnRoll");
            Assert.Contains("请连接网络", Output.ToString());
            Assert.DoesNotContain("今日次数已用完", Output.ToString());

            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // Output keeps every earlier line, which is why the cap message's absence was checked
            // before this click.
            Click(wheel, "m_BtnRoll");
            Assert.Contains("今日次数已用完，请明天再来！", Output.ToString());

            // The event window of the code is over: the spin stops there.
            Data.count = 0;
            Click(wheel, "m_BtnRoll");
            Run(8);
            // After the same 8 seconds a spin takes below, count is still 0, so no spin was used.
            Assert.Equal(0, Data.count);
            Assert.Null(Open<WheelActivityRewardPanel>());
            Assert.Null(Open<WheelActivityPlayPanel>());
        }

        [Fact]
        public void SpinInsideTheEventLandsOnASlotAndOpensItsPrize()
        {
            WheelActivityPanel wheel = OpenWheel();
            OpenEventWindow();
            Click(wheel, "m_BtnRoll");
            // A spin in the window uses one count at once and locks the roll button until the
            // wheel stops.
            Assert.Equal(1, Data.count);
            Assert.Equal("11", Text(wheel, "m_TxtCount"));
            Assert.False(Find<Button>(wheel, "m_BtnRoll").interactable);

            Run(8);
            Assert.True(Find<Button>(wheel, "m_BtnRoll").interactable);
            WheelPrefeb[] slots = wheel.GetComponentsInChildren<WheelPrefeb>();
            // The landing slot is the one with an active m_ObjHighlight; slot 7 starts the
            // red-packet game instead of giving a fragment.
            int slot = Array.FindIndex(slots, s => Find<Transform>(s, "m_ObjHighlight") != null);
            if (slot == 7)
            {
                Assert.NotNull(Open<WheelActivityPlayPanel>());
            }
            else
            {
                Assert.Equal(Text(slots[slot], "m_TxtName") + " 碎片 x1", Text(Open<WheelActivityRewardPanel>(), "m_TxtTitle"));
            }
        }

        [Fact]
        public void LastFragmentWithNoCollectStockSteersTheSpinToTheRedPacketGame()
        {
            WheelActivityPanel wheel = OpenWheel();
            OpenEventWindow();
            foreach (TDWheelActivityReward prize in TDWheelActivityRewardTable.dataList.Take(7))
            {
                // Each of the first seven prizes is left one fragment short and has all its claim
                // and collect stock sold out.
                Data.AddItem(prize.pieceID, prize.pieceNum - 1);
                SellOut(prize.serverID);
            }
            for (int spin = 0; spin < 3; spin++)
            {
                // Each of three spins must open the red-packet game, never a reward popup, and
                // closes it before the next.
                Click(wheel, "m_BtnRoll");
                Run(8);
                Assert.Null(Open<WheelActivityRewardPanel>());
                Click(Open<WheelActivityPlayPanel>(), "m_BtnClose");
            }
        }

        [Fact]
        public void FragmentRewardAddsTheFragmentAndTheLastOneReportsThatPrizesCollectOnly()
        {
            // 14 of 15 fragments, so the popup's single fragment completes prize 5.
            Data.AddItem(5, 14);
            int speaker = Stock("wheel_prize_5").rest_collect_number;
            int cooker = Stock("wheel_prize_2").rest_collect_number;
            // The title takes the name field and the reward goes to the last field's prize id: the
            // collect is reported for prize 5, and prize 2's stock is untouched.
            AbstractPanel panel = UI.OpenTopPanel(WheelActUIID.RewardPanel, null, "2,gn_jiangpin_2,蓝牙音箱,5");
            Assert.Equal("蓝牙音箱 碎片 x1", Text(panel, "m_TxtTitle"));

            Click(panel, "m_BtnReward");
            Assert.Null(Open<WheelActivityRewardPanel>());
            Assert.Equal(15, Data.GetDataByID(5).piece);
            Assert.Equal(speaker - 1, Stock("wheel_prize_5").rest_collect_number);
            Assert.Equal(cooker, Stock("wheel_prize_2").rest_collect_number);
        }

        [Fact]
        public void RedPacketPicksOpenThePrizePopupUntilTheFourthEndsTheGame()
        {
            AbstractPanel game = UI.OpenTopPanel(WheelActUIID.PlayPanel, null);
            // Four picks to start; each opened packet hides itself and lowers the count by one.
            Assert.Equal("开红包机会4次", Text(game, "m_TxtCount"));
            WheelActivityPlayItem[] packets = game.GetComponentsInChildren<WheelActivityPlayItem>();

            Click(packets[0], "m_BtnBg");
            Assert.False(packets[0].gameObject.activeSelf);
            Assert.Equal("开红包机会3次", Text(game, "m_TxtCount"));

            WheelActivityPlayRewardPanel popup = Open<WheelActivityPlayRewardPanel>();
            AdMixViewView ad = popup.GetComponentInChildren<AdMixViewView>();
            // Tags are stripped before comparing; the popup starts a 5-second countdown with a top
            // ad and no active claim button.
            Assert.Equal("限时 5 秒领取", Regex.Replace(Text(popup, "m_TxtTitle"), "<[^>]*>", ""));
            Assert.Equal(AdPosition.Top, ad.position);
            Assert.Single(popup.GetComponentsInChildren<TimeClose>());
            Assert.Null(Find<Button>(popup, "m_Btn"));

            // Just past the countdown the title changes and m_Btn becomes active; claiming closes
            // the popup and clears the ad's position.
            Run(5.1f);
            Assert.Equal("立即领取", Text(popup, "m_TxtTitle"));
            Click(popup, "m_Btn");
            Assert.Null(Open<WheelActivityPlayRewardPanel>());
            Assert.Null(ad.position);

            // Packets 1 to 3 bring the picks to four; the fourth closes the game, with those
            // popups left unclaimed.
            for (int i = 1; i < 4; i++)
            {
                Click(packets[i], "m_BtnBg");
            }
            Assert.Null(Open<WheelActivityPlayPanel>());
        }

        [Fact]
        public void RedeemListShowsEachPrizeRedeemsTheCoinPackAndOpensTheAddressForm()
        {
            Data.AddItem(7, 5);
            Data.AddItem(4, 10);
            int coins = DataClassHandler<CreditLocalData>.data.coins;
            WheelRedeemItem[] rows = UI.OpenTopPanel(WheelActUIID.ActivityRedeemPanel, null).GetComponentsInChildren<WheelRedeemItem>();
            Assert.Equal(8, rows.Length);
            Assert.Equal("百雀羚抗皱套装", Text(rows[5], "m_TxtName"));
            Assert.Equal("价值499元", Text(rows[5], "m_TxtValue"));
            Assert.Equal("需要支付 400金币 兑换", Text(rows[5], "m_TxtDesc"));
            Assert.Equal("0", Text(rows[5], "m_TxtPiece"));
            Assert.Equal("剩余5份", Text(rows[5], "m_TxtNum"));

            // Row 6 spends prize 7's five fragments for 1000 coins and records one redemption; row
            // 3 asks for an address instead.
            Click(rows[6], "m_Btn");
            Assert.Equal(0, Data.GetDataByID(7).piece);
            Assert.Equal(coins + 1000, DataClassHandler<CreditLocalData>.data.coins);
            Assert.Equal(7, Data.lstRedeemData.Single().id);
            Assert.Contains("兑换成功", Output.ToString());

            Click(rows[3], "m_Btn");
            Assert.NotNull(Open<WheelActivityAddressPanel>());
        }

        [Fact]
        public void AddressFormSpendsTheCoinsClaimsThePrizeAndStoresTheAddress()
        {
            Data.AddItem(4, 10);
            // 500 coins drop to 200, so this prize costs 300, and all ten of its fragments are
            // spent.
            DataClassHandler<CreditLocalData>.data.coins = 500;
            int claim = Stock("wheel_prize_4").rest_claim_number;
            AbstractPanel form = UI.OpenTopPanel(WheelActUIID.AddressPanel, null, TDWheelActivityRewardTable.GetData(4));
            Find<InputField>(form, "m_InputName").text = "张三";
            Find<InputField>(form, "m_InputPhone").text = "13800000000";
            Find<InputField>(form, "m_InputAddress").text = "北京市海淀区";

            Click(form, "m_BtnOK");
            Assert.Equal(200, DataClassHandler<CreditLocalData>.data.coins);
            Assert.Equal(0, Data.GetDataByID(4).piece);
            Assert.Equal(4, Data.lstRedeemData.Single().id);
            Assert.Contains("提交成功", Output.ToString());
            Assert.Null(Open<WheelActivityAddressPanel>());
            Assert.Equal(claim - 1, Stock("wheel_prize_4").rest_claim_number);
            string stored = null;
            // Read through a callback expected to run at once; the three form fields are stored
            // comma-joined under a key for each prize.
            TSingleton<CreditServerMgr>.S.RetrieveUserData(data => stored = data["wheel_address_4"]);
            Assert.Equal("张三,13800000000,北京市海淀区", stored);
        }

        [Fact]
        public void RecordsListTheRedemptionsOrShowTheNoRewardObject()
        {
            AbstractPanel records = UI.OpenTopPanel(WheelActUIID.ActivityRecordPanel, null);
            Assert.NotNull(Find<Transform>(records, "m_ObjNoReward"));
            Click(records, "m_BtnClose");
            Assert.Null(Open<WheelActivityRecordPanel>());

            Data.AddRedeemItemData(3, CustomExtensions.GetTimeStamp());
            // Reopening reuses the panel object, so records sees the new row and the no-reward
            // object is gone.
            UI.OpenTopPanel(WheelActUIID.ActivityRecordPanel, null);
            Assert.Null(Find<Transform>(records, "m_ObjNoReward"));
            WheelActivityRecordItem[] rows = records.GetComponentsInChildren<WheelActivityRecordItem>();
            Assert.Equal("小米扫地机器人", Text(rows[0], "m_TxtName"));
            // The time shows as today's short date; the unused second row has no active name text.
            Assert.Equal(DateTime.Today.ToShortDateString(), Text(rows[0], "m_TxtTime"));
            Assert.Null(Find<Text>(rows[1], "m_TxtName"));
        }

        [Fact]
        public void RulesCloseByButtonOrBack()
        {
            Click(UI.OpenTopPanel(WheelActUIID.ActivityRulePanel, null), "m_BtnClose");
            Assert.Null(Open<WheelActivityRulePanel>());

            UI.OpenTopPanel(WheelActUIID.ActivityRulePanel, null);
            UI.OnBackKeyDown();
            Assert.Null(Open<WheelActivityRulePanel>());
        }

        [Fact]
        public void ExitPromptContinuesOrLeavesWithTheFullscreenAd()
        {
            Data.AddCount();
            OpenWheel();
            // Back on the wheel opens the exit prompt, whose text repeats the 11 spins left after
            // one AddCount.
            UI.OnBackKeyDown();
            WheelActivityExitPanel exit = Open<WheelActivityExitPanel>();
            Assert.Equal("今天还有11次机会集齐碎片哦", Regex.Replace(Text(exit, "m_TxtTitle"), "<[^>]*>", ""));
            Click(exit, "m_BtnContinue");
            Assert.Null(Open<WheelActivityExitPanel>());
            Assert.NotNull(Open<WheelActivityPanel>());

            UI.OnBackKeyDown();
            // The second back press brings back the same exit panel; closing it leaves the wheel
            // as well and shows the fullscreen ad, which closes itself within 3.1 s.
            Click(exit, "m_BtnClose");
            Assert.Null(Open<WheelActivityExitPanel>());
            Assert.Null(Open<WheelActivityPanel>());
            Assert.NotNull(Open<FullMixviewPanel>());
            Run(3.1f);
            Assert.Null(Open<FullMixviewPanel>());
        }
    }
}
