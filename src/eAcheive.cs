/*
 * Lists achievement kinds in one implicitly numbered enum of 91 members, 0 to 90: character and
 * story unlocks in interleaved blocks, then twelve street monopolies, then single milestones.
 */
using UnityEngine;
using System.Security.Cryptography;

// 実績の種類
public enum eAcheive
{
    // キャラクターを使用可能
    EnableChara1,
    EnableChara2,
    EnableChara3,
    EnableChara4,
    EnableChara5,
    EnableChara6,
    EnableChara7,
    EnableChara8,

    // 物語開放
    StoryOpen1,
    StoryOpen2,
    StoryOpen3,
    StoryOpen4,
    StoryOpen5,
    StoryOpen6,
    StoryOpen7,
    StoryOpen8,

    // キャラクターを使用可能
    EnableChara9,
    /// <summary>
    /// Character unlocks are split in two: EnableChara n is n − 1 for n ≤ 8 and n + 7 from 9 on,
    /// e.g. EnableChara9 = 16.
    /// </summary>
    EnableChara10,
    EnableChara11,
    EnableChara12,
    EnableChara13,
    EnableChara14,
    EnableChara15,
    EnableChara16,
    EnableChara17,
    EnableChara18,
    EnableChara19,
    EnableChara20,
    EnableChara21,
    EnableChara22,
    EnableChara23,
    EnableChara24,
    EnableChara25,
    EnableChara26,
    EnableChara27,
    EnableChara28,
    EnableChara29,
    EnableChara30,
    EnableChara31,
    EnableChara32,

    // 物語開放
    StoryOpen9,
    /// <summary>
    /// Story unlocks are split the same way: StoryOpen n is n + 7 up to 8 and n + 31 from 9 on,
    /// e.g. StoryOpen9 = 40 and StoryOpen32 = 63.
    /// </summary>
    StoryOpen10,
    StoryOpen11,
    StoryOpen12,
    StoryOpen13,
    StoryOpen14,
    StoryOpen15,
    StoryOpen16,

    StoryOpen17,
    StoryOpen18,
    StoryOpen19,
    StoryOpen20,
    StoryOpen21,
    StoryOpen22,
    StoryOpen23,
    StoryOpen24,

    StoryOpen25,
    StoryOpen26,
    StoryOpen27,
    StoryOpen28,
    StoryOpen29,
    StoryOpen30,
    StoryOpen31,
    StoryOpen32,

    // 地区独占
    MonopoliedStreet1,
    /// <summary>
    /// MonopoliedStreet n is n + 63; its twelve entries match eGB_Const.MAX_STREET.
    /// </summary>
    MonopoliedStreet2,
    MonopoliedStreet3,
    MonopoliedStreet4,
    MonopoliedStreet5,
    MonopoliedStreet6,
    MonopoliedStreet7,
    MonopoliedStreet8,
    MonopoliedStreet9,
    MonopoliedStreet10,
    MonopoliedStreet11,
    MonopoliedStreet12,

    // 最初にクリア
    ClearFirst,
    // 最初に敗北
    LoseFirst,
    // 全キャラクター開放
    EnabledAll,
    // 全ストーリー開放
    ClearAll,
    // 全地区独占の達成
    MonopoliedAll,

    /// <summary>
    /// NoPyramiding is 81; inserting any member above it shifts this and every later value.
    /// </summary>
    NoPyramiding,

    FastClear,

    // 初めてその地区に投資する
    FirstBuy,

    // 初めてその地区を独占する
    FirstMonopolied,

    // 初めてその地区にピラミッドを建てる
    FirstPyramid,

    // 初めてその地区にピラミッド最大を建てる
    FirstPyramidMax,

    // 初めて敵機を撃破する
    FirstDefeated,

    RoundNoPayment,     // 支払いなしのクリア

    PlayNTimes,        // プレイ回数

    ClearFromBottom,    // 最少資金でのクリア

}
