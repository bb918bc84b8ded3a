/*
 * Holds player settings and saved state as one serializable object. ProductLevel is kept only in
 * encrypted form: setProductLevel encrypts a value and getProductLevel decrypts it. Both use a key
 * that on Android is the device's unique identifier and elsewhere a fixed string, so on Android
 * the stored value is tied to that device's identifier.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;


[Serializable]
public class SysInfo
{
    public string ProductLevel;
    public short BGM_Volume;
    public short SE_Volume;

    public short SPEED;
    public short AUTOSPEED;
    public eLangMsg Language;
    
    public string TableName;
    public string TableExplain;

    public string UserName;
    public string UserExplain;

    public string twUserId;
    public string twScreenName;
    public string twToken;
    public string twTokenSecret;

    public string srvIP;
    public int srvPort;

    /// <summary>
    /// Fixed sizes: two achievement slots and 256 slots each of short and float variables.
    /// </summary>
    public int[] Achievement = new int[2];

    public short[] intVar = new short[256];
    public float[] floatVar = new float[256];

    public SysInfo()
    {
    }

    public string getProductLevel()
    {
        string ret = string.Empty;

        // An empty ProductLevel returns an empty string without decrypting.
        if (ProductLevel != string.Empty) {
            string KeyPass = "default";

            RuntimePlatform platform = Application.platform;

            switch (platform) {
                case RuntimePlatform.Android:
                    KeyPass = SystemInfo.deviceUniqueIdentifier;
                    break;
            }
            ret = Encrypt.DecryptString(ProductLevel, KeyPass);
        }
        return ret;
    }

    public void setProductLevel(string Value)
    {
        this.ProductLevel = string.Empty;

        // An empty value leaves ProductLevel empty instead of encrypting it.
        if (Value != string.Empty) {
            string KeyPass = "default";

            RuntimePlatform platform = Application.platform;

            switch (platform) {
                case RuntimePlatform.Android:
                    KeyPass = SystemInfo.deviceUniqueIdentifier;
                    break;
            }
            this.ProductLevel = Encrypt.EncryptString(Value, KeyPass);
        }
    }
}
