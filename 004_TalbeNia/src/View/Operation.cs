/*
 * Operating modes for remote commands. ExecuteRemocon maps each member to its own mode byte rather
 * than sending the enum value.
 */
namespace TalbeNia.View
{
    public enum Operation
    {
        AUTO = 0x01,
	    COOL = 0x02, 
	    HEAT = 0x03,
	    FAN = 0x04,  
	    DRY = 0x05, 
        NORMALVENT = 0x06,     /// 자동(일반).
	    EXCHANGEVENT = 0x07,   /// 자동(열교환).
	    AIRFRESH = 0x08,       /// 자동(공기질).
	    SLEEP = 0x9,           /// 자동(수면).
	    AUTOVENT = 0x0A        /// 자동(자동).
	
    }
}
