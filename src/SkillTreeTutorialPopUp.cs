using UnityEngine;

/// <summary>
/// Tutorial pop-up of the skill tree with two pages: how the tree works, and where skill points
/// come from. Each Show method opens the pop-up on its page.
/// </summary>
public class SkillTreeTutorialPopUp : PopUp
{
    public enum Page
    {
        SkillTree,
        SkillPoint,
    }

    public GameObject skillTreePage;
    public GameObject skillPointPage;

    public void ShowSkillTreeTutorialPopUp()
    {
        ShowPage(Page.SkillTree);
    }

    public void ShowSkillPointTutorialPopUp()
    {
        ShowPage(Page.SkillPoint);
    }

    private void ShowPage(Page page)
    {
        skillTreePage.SetActiveWithCheck(page == Page.SkillTree);
        skillPointPage.SetActiveWithCheck(page == Page.SkillPoint);
        ShowPopUp();
    }
}
