/*
 * SoundID and SystemVoiceID hold string keys for sound assets, each key being its field name
 * lowercased, with SystemVoiceID replacing the leading v by sysvoice. The fields are static
 * readonly rather than const, so they are read at run time and cannot serve as switch case labels
 * or attribute arguments. No two fields share a value.
 */
using UnityEngine;

#region SE
/// <summary>SEの一覧</summary>
static public class SoundID
{
    /// <summary>
    /// SE_ and BGM_ are numbered separately, each ascending down the list, so BGM_0001 sits between
    /// SE_0001 and SE_0002.
    /// </summary>
    public static readonly string SE_0001 = "se_0001";
    public static readonly string BGM_0001 = "bgm_0001";
    public static readonly string SE_0002 = "se_0002";
    public static readonly string SE_0003 = "se_0003";
    public static readonly string SE_0004 = "se_0004";
    public static readonly string SE_0005 = "se_0005";
    public static readonly string BGM_0002 = "bgm_0002";
    public static readonly string SE_0006 = "se_0006";
    public static readonly string SE_0007 = "se_0007";
    public static readonly string SE_0008 = "se_0008";
    public static readonly string SE_0009 = "se_0009";
    public static readonly string SE_0010 = "se_0010";
    public static readonly string SE_0011 = "se_0011";
    public static readonly string SE_0012 = "se_0012";
    public static readonly string SE_0013 = "se_0013";
    public static readonly string SE_0014 = "se_0014";
    public static readonly string SE_0015 = "se_0015";
    public static readonly string SE_0016 = "se_0016";
    public static readonly string SE_0017 = "se_0017";
    public static readonly string SE_0018 = "se_0018";
    public static readonly string BGM_0003 = "bgm_0003";
    public static readonly string BGM_0004 = "bgm_0004";
    public static readonly string BGM_0005 = "bgm_0005";
    public static readonly string BGM_0006 = "bgm_0006";
    public static readonly string SE_0019 = "se_0019";
    public static readonly string SE_0020 = "se_0020";
    public static readonly string SE_0021 = "se_0021";
    public static readonly string SE_0022 = "se_0022";
    public static readonly string SE_0023 = "se_0023";
    public static readonly string SE_0024 = "se_0024";
    public static readonly string SE_0025 = "se_0025";
    public static readonly string SE_0026 = "se_0026";
    public static readonly string SE_0027 = "se_0027";
    public static readonly string SE_0028 = "se_0028";
    public static readonly string SE_0029 = "se_0029";
    public static readonly string SE_0030 = "se_0030";
    public static readonly string SE_0031 = "se_0031";
    public static readonly string SE_0032 = "se_0032";
    public static readonly string SE_0033 = "se_0033";
    public static readonly string SE_0034 = "se_0034";
    public static readonly string SE_0035 = "se_0035";
    public static readonly string SE_0036 = "se_0036";
    public static readonly string SE_0037 = "se_0037";
    public static readonly string SE_0038 = "se_0038";
    public static readonly string SE_0039 = "se_0039";
    public static readonly string SE_0040 = "se_0040";
    public static readonly string SE_0041 = "se_0041";
    public static readonly string SE_0042 = "se_0042";
    public static readonly string SE_0043 = "se_0043";
    public static readonly string SE_0044 = "se_0044";
    public static readonly string SE_0045 = "se_0045";
    public static readonly string SE_0046 = "se_0046";
    public static readonly string SE_0047 = "se_0047";
    public static readonly string SE_0048 = "se_0048";
    public static readonly string SE_0049 = "se_0049";
    public static readonly string SE_0050 = "se_0050";
    public static readonly string SE_0051 = "se_0051";
    public static readonly string SE_0052 = "se_0052";
    public static readonly string BGM_0007 = "bgm_0007";
    public static readonly string SE_0053 = "se_0053";
    public static readonly string SE_0054 = "se_0054";
    public static readonly string SE_0055 = "se_0055";
    public static readonly string SE_0056 = "se_0056";
    public static readonly string SE_0057 = "se_0057";
    public static readonly string BGM_0008 = "bgm_0008";
    public static readonly string SE_0058 = "se_0058";
    public static readonly string SE_0059 = "se_0059";
    public static readonly string SE_0060 = "se_0060";
    public static readonly string SE_0061 = "se_0061";
    public static readonly string SE_0062 = "se_0062";
    public static readonly string SE_0063 = "se_0063";
    public static readonly string SE_0064 = "se_0064";
    /// <summary>
    /// SE_0065 is the highest SE_ number and BGM_0008 the highest BGM_ number.
    /// </summary>
    public static readonly string SE_0065 = "se_0065";
}

/// <summary>システムボイスID</summary>
static public class SystemVoiceID
{
    /// <summary>
    /// The region labelled SE also encloses this class. The middle number group never decreases
    /// down the list, while the first group varies freely, e.g. v_005_003_001 follows
    /// v_007_002_001.
    /// </summary>
    public static readonly string v_001_001_001 = "sysvoice_001_001_001";
    public static readonly string v_001_002_001 = "sysvoice_001_002_001";
    public static readonly string v_001_002_002 = "sysvoice_001_002_002";
    public static readonly string v_002_002_001 = "sysvoice_002_002_001";
    public static readonly string v_003_002_001 = "sysvoice_003_002_001";
    public static readonly string v_003_002_002 = "sysvoice_003_002_002";
    public static readonly string v_004_002_001 = "sysvoice_004_002_001";
    public static readonly string v_004_002_002 = "sysvoice_004_002_002";
    public static readonly string v_005_002_001 = "sysvoice_005_002_001";
    public static readonly string v_005_002_002 = "sysvoice_005_002_002";
    public static readonly string v_006_002_001 = "sysvoice_006_002_001";
    public static readonly string v_006_002_002 = "sysvoice_006_002_002";
    public static readonly string v_007_002_001 = "sysvoice_007_002_001";
    public static readonly string v_005_003_001 = "sysvoice_005_003_001";
    public static readonly string v_005_003_002 = "sysvoice_005_003_002";
    public static readonly string v_005_003_003 = "sysvoice_005_003_003";
    public static readonly string v_005_003_004 = "sysvoice_005_003_004";
    public static readonly string v_006_004_001 = "sysvoice_006_004_001";
    public static readonly string v_007_004_001 = "sysvoice_007_004_001";
    public static readonly string v_001_004_001 = "sysvoice_001_004_001";
    public static readonly string v_007_004_002 = "sysvoice_007_004_002";
    public static readonly string v_005_004_001 = "sysvoice_005_004_001";
    public static readonly string v_001_004_002 = "sysvoice_001_004_002";
    public static readonly string v_007_004_003 = "sysvoice_007_004_003";
    public static readonly string v_005_004_002 = "sysvoice_005_004_002";
    public static readonly string v_001_004_003 = "sysvoice_001_004_003";
    public static readonly string v_007_004_004 = "sysvoice_007_004_004";
    public static readonly string v_005_004_003 = "sysvoice_005_004_003";
    public static readonly string v_001_005_001 = "sysvoice_001_005_001";
    public static readonly string v_007_005_001 = "sysvoice_007_005_001";
    public static readonly string v_005_005_001 = "sysvoice_005_005_001";
    public static readonly string v_007_006_001 = "sysvoice_007_006_001";
    public static readonly string v_006_007_001 = "sysvoice_006_007_001";
    public static readonly string v_006_007_002 = "sysvoice_006_007_002";
    public static readonly string v_006_007_003 = "sysvoice_006_007_003";
    public static readonly string v_006_007_004 = "sysvoice_006_007_004";
    public static readonly string v_006_008_001 = "sysvoice_006_008_001";
    public static readonly string v_001_008_001 = "sysvoice_001_008_001";
    /// <summary>
    /// Only these four entries use 101 as the first group.
    /// </summary>
    public static readonly string v_101_008_001 = "sysvoice_101_008_001";
    public static readonly string v_101_008_002 = "sysvoice_101_008_002";
    public static readonly string v_101_008_003 = "sysvoice_101_008_003";
    public static readonly string v_101_008_004 = "sysvoice_101_008_004";
    public static readonly string v_007_008_001 = "sysvoice_007_008_001";
    public static readonly string v_005_009_001 = "sysvoice_005_009_001";
    public static readonly string v_005_010_001 = "sysvoice_005_010_001";
    public static readonly string v_005_010_002 = "sysvoice_005_010_002";
    public static readonly string v_001_011_001 = "sysvoice_001_011_001";
}
#endregion
