/*
 * Registers the wheel activity's ten panels with the UI data table, each WheelActUIID paired with
 * a path under WheelActivity/.
 */
using Qarth;
using UnityEngine;
using UnityEngine.UI;

namespace SydaTia.Game
{
    public class WheelActivityModule : BaseModule
    {
        public void Init()
        {
            // Must run before any of these IDs is opened through UIMgr, as the enter, exit, play
            // and address flows do.
            WheelActivityUIDataModule.RegisterAllPanel();
        }
    }
    
    public class WheelActivityUIDataModule : MonoBehaviour
    {
        public static void RegisterAllPanel()
        {
            // Called before any entry is added, so every AddPanelData call below runs with AB mode
            // off.
            UIDataTable.SetABMode(false);

            // An ID used elsewhere, such as WheelActUIID.ExitPanel from the back key of the
            // activity panel, needs its own entry in this list.
            UIDataTable.AddPanelData(WheelActUIID.ActivityPanel, null, "WheelActivity/WheelActivityPanel",true);	
            UIDataTable.AddPanelData(WheelActUIID.RewardPanel, null, "WheelActivity/WheelActivityRewardPanel",true);	
            UIDataTable.AddPanelData(WheelActUIID.ExitPanel, null, "WheelActivity/WheelActivityExitPanel",true);	
            UIDataTable.AddPanelData(WheelActUIID.PlayPanel, null, "WheelActivity/WheelActivityPlayPanel",true);	
            UIDataTable.AddPanelData(WheelActUIID.PlayRewardPanel, null, "WheelActivity/WheelActivityPlayRewardPanel",true);	
            UIDataTable.AddPanelData(WheelActUIID.EnterPanel, null, "WheelActivity/WheelActivityEnterPanel",true);	
            UIDataTable.AddPanelData(WheelActUIID.ActivityRulePanel, null, "WheelActivity/WheelActivityRulePanel",true);	
            UIDataTable.AddPanelData(WheelActUIID.ActivityRecordPanel, null, "WheelActivity/WheelActivityRecordPanel",true);			
            UIDataTable.AddPanelData(WheelActUIID.ActivityRedeemPanel, null, "WheelActivity/WheelActivityRedeemPanel",true);			
            UIDataTable.AddPanelData(WheelActUIID.AddressPanel, null, "WheelActivity/WheelActivityAddressPanel",true);			
        }	
    }
}
