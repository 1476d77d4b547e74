/// <summary>
/// Supplies a skill and can activate it.
/// </summary>
public interface ISkillProvider
{
    void ActivateSkill();
    Skill GetSkill();
}
