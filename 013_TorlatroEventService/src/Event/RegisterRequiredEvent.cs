/*
 * Event object reported under "RegisterRequired" that holds the old user id, token and screen name
 * alongside fields for a success flag, a new user id and a JWT token.
 */
namespace Torlatro.EventService.Event
{
    public class RegisterRequiredEvent : EventBase
    {
        public const string IDENTITY = "RegisterRequired";

        public int OldUserId { get; set; }

        public int OldToken { get; set; }

        public string CurrentScreenName { get; set; }

        public bool Success { get; set; }

        public int NewUserId { get; set; }
        
        public string NewJwtToken { get; set; }

        public override string Identify
        {
            get
            {
                return IDENTITY;
            }
        }

        public RegisterRequiredEvent()
        {
            
        }
    }
}
