/*
 * Contract for a skill behaviour bound to a SkillEntity, with setup, removal and effect toggling.
 */
using UnityEngine;
using static GameEntities;

public interface ISkillScript
{
    SkillEntity skillEntity { get; }
    void SetupScript(SkillEntity skillEntity);
    void RemoveScript();
    void EnableEffect();
    void DisableEffect();
}
