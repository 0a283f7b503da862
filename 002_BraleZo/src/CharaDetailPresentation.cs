/*
 * Shows and hides a character detail panel keyed by a unique id, forwarding the data to the
 * CharaDetail cache. Register must store an id's data before Show, which builds the panel from
 * that cache while shading the stage to 0.7 and disabling the particle overlay; Hide reverses all
 * three. current holds the shown id, so repeated Show calls for it do nothing, and IsPrevent
 * blocks both Show and Hide.
 */
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;

#region Declaration

public static class CharaDetailPresentation
{
	private static string current;
    public static bool IsPrevent { get; set; }
    public static string CurrentUqID { get { return current; } }

    public static void Reset()
    {
        current = string.Empty;
    }

    public static void DestroyAll()
    {
        Reset();
        CharaDetail.Destroy();
    }

	public static void Register(string uqid,
								string nameJP,
				                int cardType,
				                Tribe tribe,
                                SkillType skillType1,
                                string skillID1,
                                int skillLV1,
                                int skillLVMax1,
                                string description1,
                                SkillType skillType2,
                                string skillID2,
                                int skillLV2,
                                int skillLVMax2,
                                string description2)
    {
        CharaDetail.Instance.Cache(uqid, nameJP, cardType, tribe,
                                   skillType1, skillID1, skillLV1, skillLVMax1, description1,
                                   skillType2, skillID2, skillLV2, skillLVMax2, description2);
    }

    public static void UnRegister(string uqid)
    {
        CharaDetail.Instance.RemoveCache(uqid);
    }

    public static void Show(string uqid)
    {
        if (IsPrevent)
        {
            return;
        }

        if (string.IsNullOrEmpty(uqid))
        {
            return;
        }

        // Showing the same id twice in a row runs nothing until Hide or Reset clears current.
        if (current == uqid)
        {
            return;
        }

        current = uqid;

        UnityUtils.StartCoroutine(Routine2.Parallel(
        	OverlayParticlesCamera.Enabled(false),
            Overlay2DCamera.ShadeStage(0.7f),
            CharaDetail.Instance.InitializeWithCache(uqid).Show(0.4f)
        ));
    }

    public static void Hide()
    {
        // current is cleared even when the hide itself is blocked, so the next Show of the same id
        // is not skipped.
        Reset();

        // Checking CharaDetail.IsShow avoids playing the hide animation when no panel is open.
        if (IsPrevent || !CharaDetail.IsShow)
        {
            return;
        }

        UnityUtils.StartCoroutine(Routine2.Parallel(
        	OverlayParticlesCamera.Enabled(true),
            Overlay2DCamera.ShadeStage(0),
            CharaDetail.Instance.Hide()
        ));
    }
}
#endregion
