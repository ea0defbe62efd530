/*
 * Pairs an unlock condition and its int data with the kind and IDs of what it opens, plus a
 * message.
 */
namespace BefuddledBearsSettings
{
    public class SettingsUnlock
    {
        public SettingsUnlockCondition ConditionType;
        public int[] ConditionData = null;
        public SettingsUnlockItem OpenType;
        public int[] OpenID = null;
        public string Message;
    }
}
