/*
 * Named event types for login outcomes: success carries a UserInfo, failure a message string.
 */
using QUADARIO;
using RallaTor.Scripts.Data;
using UnityEngine.Events;

namespace RallaTor.Scripts.Model
{
    public class LoginSuccessEvent : UnityEvent<UserInfo>
    {
    }

    public class LoginFailedEvent : UnityEvent<string>
    {
    }
}
