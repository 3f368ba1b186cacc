/*
 * Builds a text describing a shimobe's bonus and shows it in a MessageReceiveDialog. GetOooMessage
 * reads four boost values and an area list from ShimobeMaster. It writes either the area names or
 * a date range, then a status header, then one line for each boost that is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class OooInfoDialog
{
    public static void Show(int iShimobeId, BaseDialog.OnCloseDelegate iDelegate = null, bool isFront = true, bool isFatal = false, bool ignorePressBack = false)
    {
        string message = OooInfoDialog.GetOooMessage(iShimobeId);
        MessageReceiveDialog.Show(message, iDelegate, isFront, isFatal, ignorePressBack);
    }
    public static string GetOooMessage(int iShimobeId)
    {
        //ステータスアップ情報
        float HPStatusUpValue = ShimobeMaster.GetOooHPStatusUpValue(iShimobeId, -1);
        float AttackStatusUpValue = ShimobeMaster.GetOooAttackStatusUpValue(iShimobeId, -1);
        float HealingStatusUpValue = ShimobeMaster.GetOooHealingStatusUpValue(iShimobeId, -1);

        //EPブーストアップ情報
        float EPBoostUpValue = ShimobeMaster.GetOooEPBoostUpValue(iShimobeId, -1);

        List<DungeonData.AREA_DATA> AreaDatas = ShimobeMaster.GetOooAreaDatas(iShimobeId);
        string Message = string.Empty;
        // When there are areas, their names are wrapped in 「」 and joined by commas, so areas A and
        // B give 「A」,「B」 between the W0 and W1 texts.
        if (AreaDatas.Count > 0)
        {
            Message += SystemSettings.Words.Descriptions.OOO_MESSAGE_W0;
            for(int i = 0;i < AreaDatas.Count;i ++)
            {
                Message += "「" + AreaDatas[i].areaName + "」";
                if (i != AreaDatas.Count - 1)
                {
                    Message += ",";
                }
            }
            Message += SystemSettings.Words.Descriptions.OOO_MESSAGE_W1;
        }
        else
        {
            // Without areas, the message gives the start and end dates instead, each stored value
            // multiplied by 1000 before formatting.
            ShimobeMaster.ShimobeMasterData MyShimobeData = ShimobeMaster.GetShimobeDataById(iShimobeId);
            Message += SystemSettings.Words.Descriptions.OOO_MESSAGE_A0;
            Message += SGUtils.GetDateStrYearMonthDayByMilliSeconds(MyShimobeData.OooStartDate * 1000);
            Message += SystemSettings.Words.Descriptions.OOO_MESSAGE_A1;
            Message += SGUtils.GetDateStrYearMonthDayByMilliSeconds(MyShimobeData.OooEndDate * 1000);
            Message += SystemSettings.Words.Descriptions.OOO_MESSAGE_A2;
        }

        // The status header is always added, even when no boost line follows it.
        Message += SystemSettings.Words.Descriptions.OOO_STATUSUP_MESSAGE_W0;
        // A value of 0 or 1 counts as no boost and is left out; a value of 1.2 adds the HP line
        // with 1.2 between its texts.
        if (HPStatusUpValue != 0 && HPStatusUpValue != 1)
        {
            Message += SystemSettings.Words.Descriptions.OOO_STATUSUP_MESSAGE_HP + HPStatusUpValue + SystemSettings.Words.Descriptions.OOO_STATUSUP_MESSAGE_W1;
        }
        if (AttackStatusUpValue != 0 && AttackStatusUpValue != 1)
        {
            Message += SystemSettings.Words.Descriptions.OOO_STATUSUP_MESSAGE_ATTACK + AttackStatusUpValue + SystemSettings.Words.Descriptions.OOO_STATUSUP_MESSAGE_W1;
        }
        if (HealingStatusUpValue != 0 && HealingStatusUpValue != 1)
        {
            Message += SystemSettings.Words.Descriptions.OOO_STATUSUP_MESSAGE_HEALING + HealingStatusUpValue + SystemSettings.Words.Descriptions.OOO_STATUSUP_MESSAGE_W1;
        }

        if(EPBoostUpValue != 0 && EPBoostUpValue != 1)
        {
            Message += SystemSettings.Words.Descriptions.OOO_CHESTUP_MESSAGE_W0 + EPBoostUpValue + SystemSettings.Words.Descriptions.OOO_CHESTUP_MESSAGE_W1;
        }

        return Message;
    }
}
