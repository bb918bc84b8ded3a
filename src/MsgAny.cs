// 表示言語
public enum eLangMsg
{
    /// <summary>
    /// MaxLang (3) equals the number of languages listed before it.
    /// </summary>
    Japanese = 0,
    English,
    Chinese,
    MaxLang,
}

public enum msg
{
    msgGAMEEND = 0,

    /// <summary>
    /// Numbering is implicit: mikuji 01 to 12 are 1 to 12, items 01 to 17 are 13 to 29, msgNoData
    /// is 30 and area names 00 to 12 are 31 to 43, so inserting a member shifts every later value.
    /// </summary>
    msgMIKUJI_01,
    msgMIKUJI_02,
    msgMIKUJI_03,
    msgMIKUJI_04,
    msgMIKUJI_05,
    msgMIKUJI_06,
    msgMIKUJI_07,
    msgMIKUJI_08,
    msgMIKUJI_09,
    msgMIKUJI_10,
    msgMIKUJI_11,
    msgMIKUJI_12,

    msgITEM_01,
    msgITEM_02,
    msgITEM_03,
    msgITEM_04,
    msgITEM_05,
    msgITEM_06,
    msgITEM_07,
    msgITEM_08,
    msgITEM_09,
    msgITEM_10,
    msgITEM_11,
    msgITEM_12,
    msgITEM_13,
    msgITEM_14,
    msgITEM_15,
    msgITEM_16,
    msgITEM_17,

    msgNoData,
    msgAreaName00,
    msgAreaName01,
    msgAreaName02,
    msgAreaName03,
    msgAreaName04,
    msgAreaName05,
    msgAreaName06,
    msgAreaName07,
    msgAreaName08,
    msgAreaName09,
    msgAreaName10,
    msgAreaName11,
    msgAreaName12,

    msgTwDlgAc,
    msgTwDlgPin,

    msgSrvDlgIP,
    msgSrvDlgPORT,

    msgCfgBgm,
    msgCfgSe,
    msgCfgSpd,
    msgCfgAuto,
    msgCfgTwi,
    msgCfgSrv,
    msgCfgMsg,
}
