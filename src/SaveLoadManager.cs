/*
 * Saves and loads the whole GameInfo as XML in numbered slot files, and checks whether slot files
 * exist. Each slot's path is Application.dataPath followed directly by TohoSave, the slot number
 * and .dat, so slot 2 ends in TohoSave2.dat. gameInfo must be set before SaveData, and LoadData
 * replaces it.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;

public class SaveLoadManager
{
    const string	DataFolder 			= "TOHOPOLY_Sys";
    const string	SaveDataPreFix 		= "TohoSave";
    const string	SysDataPreFix 		= "TohoCfg";
    const string	SaveDataPostFix 	= ".dat";
    const byte 		MaxSaveSlot 		= 5;
    
    //	Will be saved
    public GameInfo gameInfo;
	
    public SaveLoadManager()
    {
    }
    
    //	---------------------------
    //	Load and Save
    //	---------------------------
    public void LoadData( int n )
    {
        string			FilePath = Application.dataPath + SaveDataPreFix + n + SaveDataPostFix;
        XmlSerializer	XS = new XmlSerializer( typeof(GameInfo) );
        // FileMode.Open throws for a missing slot, which isExistsSaveData(n) can detect
        // beforehand. The finally closes the stream even when deserializing fails.
        FileStream		FL = new FileStream( FilePath, FileMode.Open );
        try{
            gameInfo	= (GameInfo)XS.Deserialize(FL);
        } finally{
            FL.Close();
        }
    }
    
    public void SaveData( int n )
    {
        string			FilePath = Application.dataPath + SaveDataPreFix + n + SaveDataPostFix;
        XmlSerializer	XS = new XmlSerializer( typeof(GameInfo) );
        // FileMode.Create truncates an existing file, so saving overwrites that slot.
        FileStream		FL = new FileStream( FilePath, FileMode.Create );
        XS.Serialize(FL, gameInfo );
        FL.Close();
    }
	
    //	---------------------------
    //	Utility
    //	---------------------------
    public bool isExistsSaveData( int n )
    {
        int Count=0;
        // A negative n checks slots 0 to 4 and is true if any exists; otherwise only slot n is
        // checked.
        if( n < 0 ){
            for(int i=0;i<MaxSaveSlot ; i++ ){
                string aFilePath = Application.dataPath + SaveDataPreFix + i + SaveDataPostFix;
                FileInfo aInfo = new FileInfo(aFilePath);
                if( aInfo.Exists ) Count++;
            }
        } else{
            string aFilePath = Application.dataPath + SaveDataPreFix + n + SaveDataPostFix;
            FileInfo aInfo = new FileInfo(aFilePath);
            if( aInfo.Exists ) Count++;
        }
        if( Count ==0 )
            return false;
        else
            return true;
    }
    
    public bool isExistsSaveData()
    {
        return isExistsSaveData(-1);
    }
}
