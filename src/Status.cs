/*
 * One status effect on a unit, identified by a codename from Kind. It is built either from a skill
 * row, which supplies the skill id, codename, duration and starting trigger time, or from a bare
 * codename with duration and trigger time both set to -1.
 */
using System.Collections;

public class Status
{
    #region Private Attributes

    private int skillId;
    private string codename;
    private float duration;
    private float triggerTime;
    private Hashtable info;
    private float startTriggerTime;

    #endregion

    #region Constructors

    public Status(Hashtable data)
    {
        info = data;
        // Each value goes through ToString and a parse, so a missing key throws and a non-numeric
        // value raises a FormatException.
        skillId = int.Parse(data["skill_id"].ToString());
        codename = data["extra_status"].ToString();
        duration = float.Parse(data["extra_status_timeout"].ToString());
        startTriggerTime = float.Parse(data["extra_status_trigger_time"].ToString());
        RefreshTrigger();
    }

    public Status(string unlimitStatusCode)
    {
        codename = unlimitStatusCode;
        duration = -1;
        startTriggerTime = -1;
        RefreshTrigger();
    }

    #endregion
    #region Accessors
    public int SkillId
    {
        get { return skillId; }
        set { skillId = value; }
    }

    public string Codename
    {
        get { return codename; }
        set { codename = value; }
    }

    public float Duration
    {
        get { return duration; }
        set { duration = value; }
    }

    public float TriggerTime
    {
        get { return triggerTime; }
        set { triggerTime = value; }
    }
    #endregion

    #region Public Methods

    public void RefreshTrigger()
    {
        // Restores triggerTime to the starting value set at construction.
        triggerTime = startTriggerTime;
    }

    #endregion

    /// <summary>
    /// These are the codenames that StatusDisplay.DisplayIcon matches when choosing an icon.
    /// </summary>
    public struct Kind
    {
        public const string BLEEDING = "BLEEDING";
        public const string STUN = "STUN";
        public const string SHIELD = "SHIELD";
        public const string CRITICAL_WOUND = "CRITICAL_WOUND";
        public const string LUCKY_STAR = "LUCKY_STAR";
    }

}
