/*
 * Gives the zooid and each of its neighbours a shell unless a shell already protects it. Each
 * shell's death is tied to that zooid's onProtectedByShell event.
 */
using UnityEngine;

public class ShellGrower : ZooidComponent, ISkillProvider
{
    public Skill skill;
    public Shell shellPrefab;
    public void ActivateSkill()
    {
        CreateShellForZooid(Zooid);
        foreach(var neighbor in Zooid.neighbors)
        {
            CreateShellForZooid(neighbor);
        }
    }

    private void CreateShellForZooid(Zooid z)
    {
        if(z.protectedByShell)
        {
            return;
        }

        Shell shell = shellPrefab.Create(z.transform.position, z.transform.eulerAngles.z, z);
        shell.transform.SetParent(z.transform);
        z.protectedByShell = true;
        // Raising onProtectedByShell kills the shell; the shell's onDeath then unhooks this
        // delegate, so it fires at most once.
        var unprotect = new Zooid.ZooidDelegate(() =>
        {
            z.protectedByShell = false;
            shell.Die();
        });
        z.onProtectedByShell += unprotect;
        shell.onDeath += () =>
        {
            z.protectedByShell = false;
            // Detached so the pooled shell does not stay parented under the zooid.
            shell.transform.SetParent(null);
            z.onProtectedByShell -= unprotect;
        };
    }

    public Skill GetSkill()
    {
        return skill;
    }
}
