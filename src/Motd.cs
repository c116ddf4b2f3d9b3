/*
 * Holds one Motd record that Json.NET serializes under the short names given in the JsonProperty
 * attributes. The constructor stamps the last-sync time with the current timestamp and clears the
 * game-started flag, which only MarkGameAsStarted or the setter raises.
 */
using Newtonsoft.Json;

public class Motd
{
    private string          _name               ;
    private string          _syncId             ;
    private string          _fbId               ;
    /// <summary>
    /// The -1 initializer never survives construction, because the constructor overwrites it with
    /// the current timestamp.
    /// </summary>
    private long            _motdLastSync = -1  ;
    private MotdDataManager.MotdType 
                            _motdType           ;
    private bool            _mpGameStarted      ;


    #region Ctor()
    public Motd(
            string  name        = ""
           ,string  syncId      = ""
           ,string  fbId        = ""
           ,MotdDataManager.MotdType
                    motdType    = MotdDataManager.MotdType.NONE
            )
    {
        _name               = name          ;
        _syncId             = syncId        ;
        _fbId               = fbId          ;
        _motdType           = motdType      ;   
        _motdLastSync       = PSUtil.GetCurrentTimestamp()  ;
        _mpGameStarted      = false         ;
    }
    #endregion

    [JsonProperty("name")]
    public string Name  
    {
        get     =>  _name;
        set 
        {
            _name = value;
        }
    }

    [JsonProperty("syncId")]
    public string SyncId
    {
        get
        {
            // Replace rewrites every occurrence in the stored field, so "%BOT%_42" reads back, and
            // is serialized, as "%BOT%^42". The setter stores the raw value, and the change only
            // appears once the getter runs.
            if(_syncId.Contains("%BOT%_"))
            {
                _syncId = _syncId.Replace("%BOT%_", "%BOT%^");
            }

            return _syncId;
        }
        set => _syncId = value;
    }

    [JsonProperty("fbId")]
    public string FbId  
    {
        get         =>  _fbId           ;
        set => _fbId = value;
    }

    [JsonProperty("lastSync")]
    public long MotdLastSync  
    {
        get         =>  _motdLastSync   ;
        set => _motdLastSync = value;
    }

    [JsonProperty("motdType")]
    public MotdDataManager.MotdType MotdType  
    {
        get         =>  _motdType;
        set => _motdType = value;
    }

    [JsonProperty("mpGameStarted")]
    public bool MpGameStarted
    {
        get         =>  _mpGameStarted;
        set => _mpGameStarted = value;
    }

    public void MarkGameAsStarted()
    {
        _mpGameStarted = true;
    }
    
}
