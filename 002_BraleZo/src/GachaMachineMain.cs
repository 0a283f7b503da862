/*
 * Runs the gacha machine cutscene. Setup loads the machine, lever, stone particles and result
 * pieces from asset bundles, choosing variants by gacha type, card count and best rarity, then
 * readies three cuts. Appear fades the black mask out and plays the counter, then freezes time
 * until the lever is pulled. The cuts then play in list order: each cut's completion calls
 * NextCut, and the owner's callback fires after the last one. Time.timeScale is the shared gate:
 * it is zero while the scene waits, cuts advance on scaled time, and lever particles are stepped
 * on unscaled time so they keep moving while time is frozen.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.Gacha;
using SimpleJSON;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;
using UnityEngine;

public class GachaMachineMain : MonoBehaviour
{
    public Transform MainCameraTf;
    public Renderer BlackMask;
    public Renderer WhiteMask;
    private Light mLight;
    public Light Light
    {
        get { return mLight; }
        set { mLight = value; }
    }

    #region Privates
    private ImmutableGachaResultModel mResult;
    private string mBestRarityString;

    private GameObject mMachineGo;
    private Transform mMachineTf;
    private Animator mCounter;
    private GachaMachineLever mLever;
    private GameObject mStoneParticle;
    private GameObject mMixStoneParticle;

    private List<ParticleSystem> mSimulatedParticles = new List<ParticleSystem>();
    /// <summary>
    /// Holds the cuts in play order. mActiveCutIndex points at the running cut, or is -1 when none
    /// runs, which makes Update return early.
    /// </summary>
    private List<IGachaMachineCut> mCutList = new List<IGachaMachineCut>();
    private int mActiveCutIndex = -1;
    private System.Action mCompleteCallback;
    #endregion

    private void Update()
    {
        if (mActiveCutIndex < 0)
        {
            return;
        }

        // Cuts receive scaled delta time, so they stand still while timeScale is zero. The
        // particles below receive unscaled time and keep animating either way.
        mCutList[mActiveCutIndex].Update(Time.deltaTime);

        foreach (var ps in mSimulatedParticles)
        {
            ps.Simulate(Time.unscaledDeltaTime, false, false);
        }
    }

    #region Public Methods
    public IEnumerator Setup(ImmutableGachaResultModel result, System.Action completeCallback)
    {
        mResult = result;
        mCompleteCallback = completeCallback;

        // Groups the best rarity into three suffixes: the C ranks use "BC", the B ranks use "A",
        // and the A and S ranks use "S". Scene object names below are built from this string.
        switch (mResult.BestRartiyType)
        {
            case RarityType.C:
            case RarityType.C_plus:
                mBestRarityString = "BC";
                break;
            case RarityType.B:
            case RarityType.B_plus:
                mBestRarityString = "A";
                break;
            case RarityType.A:
            case RarityType.A_plus:
            case RarityType.S:
            case RarityType.S_plus:
                mBestRarityString = "S";
                break;
        }

        // Time stays frozen while loading; Appear and OnLeverPulled set it back to 1.
        Time.timeScale = 0.0f;

        // The steps run one after another. SetupMachineBody sets mMachineTf, mCounter and mLight,
        // the lever step sets mLever, and the cut steps use both mMachineTf and mLever.
        yield return StartCoroutine(SetupMachineBody());
        yield return StartCoroutine(SetupMachineLever());
        yield return StartCoroutine(SetupStones());
        yield return StartCoroutine(SetupCut1());
        yield return StartCoroutine(SetupCut2());
        yield return StartCoroutine(SetupCut3());

        // The bundles are unloaded only after every asset from them has been instantiated.
        AssetBundleUtils.UnloadGacha();
        AssetBundleUtils.UnloadGachaStone();
        AssetBundleUtils.ResetShaderInEditor(gameObject);

        foreach (var cut in mCutList)
        {
            cut.Ready();
        }
    }

    public IEnumerator Appear()
    {
        // Starts the first cut (the index goes from -1 to 0) before the mask fades.
        NextCut();

        bool waiting = true;

        // SetUpdate(true) runs the fade on unscaled time, because timeScale is still zero. The
        // flag keeps the coroutine waiting until the tween completes.
        DOTween.ToAlpha(() => BlackMask.material.color, color => BlackMask.material.color = color, 0.0f, 0.7f)
            .SetUpdate(true)
            .SetEase(Ease.OutQuart)
            .OnComplete(() => waiting = false);

        yield return new WaitWhile(() => waiting);

        SetBlackMask(false);

        // WaitForSeconds counts scaled time, so time must run again for these waits to end.
        Time.timeScale = 1.0f;
        yield return new WaitForSeconds(0.3f);

        // The counter uses unscaled time, so it keeps playing after timeScale returns to zero
        // below.
        mCounter.enabled = true;
        yield return new WaitForSeconds(1.5f);

        // Freezes the scene again until OnLeverPulled sets timeScale back to 1.
        Time.timeScale = 0.0f;

        mLever.StartAttention();
    }

    public void Destroy()
    {
        mSimulatedParticles.Clear();

        foreach (var cut in mCutList)
        {
            cut.Destroy();
        }
        mCutList.Clear();

        mCompleteCallback = null;

        StopAllCoroutines();
        // KillAll stops every DOTween tween, not only this object's, and the false argument means
        // they are not completed.
        DG.Tweening.DOTween.KillAll(false);
    }
    #endregion

    #region Privates
    private IEnumerator SetupMachineBody()
    {
        AssetBundleLoadAssetOperation machineReq = AssetBundleUtils.LoadGachaMachine();
        yield return machineReq;

        mMachineGo = Instantiate(machineReq.GetAsset<GameObject>());
        mMachineGo.name = "GachaMachine";
        mMachineTf = mMachineGo.transform;
        mMachineTf.parent = transform;
        mLight = mMachineTf.Find("Directional light").GetComponent<Light>();

        // Each path gets the rarity suffix appended, for example
        // "GameObject_CC_Cut1-2-3/gacha1anm_S", and that object is enabled.
        List<string> names = new List<string> {
            "GameObject_Cut2/GameObject_CC_Cut2/GameObject_CC_Cut2_",
            "GameObject_Cut2-3/GameObject_Cut2-3_",
            "GameObject_Cut3/GameObject_CC_Cut3/GameObject_CC_Cut3_",
            "GameObject_CC_Cut1-2-3/gacha1anm_",
        };

        // The Cut2 variant is enabled only for the "A" and "S" suffixes.
        if (mBestRarityString != "BC")
        {
            names.Add("GameObject_Cut2/GameObject_Cut2_");
        }

        foreach (var name in names)
        {
            var tf = mMachineTf.Find(name + mBestRarityString);
            tf.gameObject.SetActive(true);
        }

        int count = mResult.Cards.Count;
        // Pads the count to two digits: 1 card gives "counter001" and 11 cards give "counter011".
        string countStr = count >= 10 ? string.Empty + count : "0" + count;
        var counterTf = mMachineTf.Find("GameObject_Cut1/Premium_OR_Gold/Counter/counter0" + countStr);
        counterTf.gameObject.SetActive(true);
        mCounter = counterTf.GetComponent<Animator>();
        mCounter.enabled = false;
        mCounter.updateMode = AnimatorUpdateMode.UnscaledTime;
    }

    private IEnumerator SetupMachineLever()
    {
        string leverName = string.Empty;
        // Gold uses "Gold", and premium uses "Special" or "Premium" depending on IsSpecialGacha.
        // Any other type leaves the name empty.
        if (mResult.Type == GachaType.GOLD)
        {
            leverName = "Gold";
        }
        else if (mResult.Type == GachaType.PREMIUM)
        {
            leverName = mResult.Gacha.IsSpecialGacha ? "Special" : "Premium";
        }

        AssetBundleLoadAssetOperation leverReq = AssetBundleUtils.LoadGachaLever(leverName);
        yield return leverReq;

        GameObject leverParent = GameObject.Find("Lever");
        GameObject lever = Instantiate(leverReq.GetAsset<GameObject>());
        lever.transform.SetParent(leverParent.transform, false);

        // The gestures and GachaMachineLever are added to the scene's "Lever" object, and
        // OnLeverPulled is handed to SetupArm.
        leverParent.AddComponent<SimplePanGesture>();
        leverParent.AddComponent<TapGesture>();
        mLever = leverParent.AddComponent<GachaMachineLever>();
        mLever.SetupArm(OnLeverPulled, MainCameraTf);

        // The lever's particle systems are collected so Update can step them on unscaled time.
        var particleSystems = lever.GetComponentsInChildren<ParticleSystem>();
        foreach (var ps in particleSystems)
        {
            mSimulatedParticles.Add(ps);
        }
    }

    private IEnumerator SetupStones()
    {
        // Gold uses the coin effect. Premium uses "Star0" and may add one mix stone.
        if (mResult.Type == GachaType.GOLD)
        {
            var coinReq = AssetBundleUtils.LoadGachaCoin();
            yield return coinReq;
            mStoneParticle = Instantiate(coinReq.GetAsset<GameObject>());
        }
        else if (mResult.Type == GachaType.PREMIUM)
        {
            var stoneReq = AssetBundleUtils.LoadGachaStone("Star0");
            yield return stoneReq;
            mStoneParticle = Instantiate(stoneReq.GetAsset<GameObject>());

            string stoneName, textureName;
            if (IsMix(out stoneName, out textureName))
            {
                var mixStoneReq = AssetBundleUtils.LoadGachaStone(stoneName);
                yield return mixStoneReq;
                mMixStoneParticle = Instantiate(mixStoneReq.GetAsset<GameObject>());

                if (textureName != null)
                {
                    var mixTexReq = AssetBundleUtils.LoadGachaStoneTexture(textureName);
                    yield return mixTexReq;
                    mMixStoneParticle.GetComponent<Renderer>().material.mainTexture = mixTexReq.GetAsset<Texture2D>();
                }
            }
        }

        var inlet = GameObject.Find("Inlet").transform;
        mStoneParticle.transform.SetParent(inlet, false);
        var stonePS = mStoneParticle.GetComponent<ParticleSystem>();
        // A single draw emits DaySalePrice particles while the sale is on, otherwise 5. Larger
        // draws emit 20.
        if (mResult.Cards.Count == 1)
        {
            stonePS.maxParticles = mResult.Gacha.IsSalePriceNow_1 ? mResult.Gacha.DaySalePrice : 5;
        }
        else
        {
            stonePS.maxParticles = 20;
        }

        // With a mix stone, a stream above 5 delays the mix stone's systems by 1.05, and the main
        // stream drops by one particle, so 20 becomes 19.
        if (mMixStoneParticle != null)
        {
            mMixStoneParticle.transform.SetParent(inlet, false);

            if (stonePS.maxParticles > 5)
            {
                foreach (var mixStoneParticle in mMixStoneParticle.GetComponentsInChildren<ParticleSystem>())
                {
                    mixStoneParticle.startDelay = 1.05f;
                }
            }

            stonePS.maxParticles -= 1;
        }
    }

    private bool IsMix(out string stoneName, out string textureName)
    {
        stoneName = null;
        textureName = null;

        // Missing ratio data means no mix stone.
        var itemRatio = StaticData.Instance.GachaMixItemRatio;
        if (itemRatio == null)
        {
            return false;
        }

        // The ratio is chosen by draw size ("single" for one card, otherwise "eleven") and by
        // rarity group ("not_s" when the enum value is below 7). Entries 0 and 1 give the chances
        // for Star3 and Star2.
        var type = mResult.Cards.Count == 1 ? "single" : "eleven";
        var rarity = (int)mResult.BestRartiyType < 7 ? "not_s" : "s";
        var ratio = itemRatio[type][rarity];
        var stoneTable = new Dictionary<string, float> {
            { "Star3", ratio[0].AsFloat },
            { "Star2", ratio[1].AsFloat },
        };
        // A null key means the roll fell past both chances, so there is no mix stone.
        stoneName = GetRandomKey(stoneTable);

        // The texture is picked from the result's MixingItems for that stone. "original" keeps the
        // prefab's own texture, so textureName becomes null.
        if (stoneName != null && mResult.MixingItems != null && mResult.MixingItems[stoneName] != null)
        {
            var textureTable = mResult.MixingItems[stoneName];
            textureName = GetRandomKey(textureTable);
            if (textureName == "original")
            {
                textureName = null;
            }
        }

        return stoneName != null;
    }

    /// <summary>
    /// Treats the entries as consecutive ranges of a roll in [0,1). With Star3 at 0.1 and Star2 at
    /// 0.2, a roll of 0.25 misses [0,0.1) and lands in [0.1,0.3), giving Star2. A roll of 0.5
    /// matches nothing and returns null. An entry whose range end reaches 1.0 takes any roll left.
    /// </summary>
    private static string GetRandomKey(Dictionary<string, float> dict)
    {
        string key = null;
        float rand = UnityEngine.Random.value;

        float min = 0.0f;
        foreach (var kvp in dict)
        {
            string k = kvp.Key;
            float v = kvp.Value;
            float max = Mathf.Min(min + v, 1.0f);
            if ((min <= rand && rand < max) || max == 1.0f)
            {
                key = k;
                break;
            }
            min = max;
        }

        return key;
    }

    private IEnumerator SetupCut1()
    {
        // Moves the later cut groups to (0,-10,0) while cut 1 plays, recording their local
        // positions.
        Vector3 hiddenPos = new Vector3(0, -10, 0);
        var originalPositions = new Dictionary<Transform, Vector3>();
        var names = new List<string> {
            "GameObject_CC_Cut1-2-3",
            "GameObject_Cut2",
            "GameObject_Cut3",
            "GameObject_Cut2-3",
        };

        foreach (var name in names)
        {
            var tf = mMachineTf.Find(name);
            originalPositions[tf] = tf.localPosition;
            tf.localPosition = hiddenPos;
        }

        GachaMachineCut1 cut1 = CreateCut<GachaMachineCut1>("GameObject_Cut1", () =>
        {
            // When cut 1 ends, the groups go back to their positions, the cut 1 objects are
            // switched off and the lever is hidden.
            foreach (var kvp in originalPositions)
            {
                Transform tf = kvp.Key;
                Vector3 originalPos = kvp.Value;
                tf.localPosition = originalPos;
            }
            mMachineTf.Find("GameObject_Cut1").gameObject.SetActive(false);
            mMachineTf.Find("GameObject_Cut1-2").gameObject.SetActive(false);
            mLever.Hide();
        });
        mCutList.Add(cut1);
        yield break;
    }

    private IEnumerator SetupCut2()
    {
        GachaMachineCut2 cut2 = CreateCut<GachaMachineCut2>("GameObject_Cut2", () =>
        {
            // When cut 2 ends, the final cut 3 particles are enabled: "S" for the "S" suffix,
            // "ABC" for the other two.
            var rank = mBestRarityString == "S" ? "S" : "ABC";
            var pt = mMachineTf.Find("GameObject_Cut3/LastParticles_" + rank);
            pt.gameObject.SetActive(true);
        });
        mCutList.Add(cut2);
        yield break;
    }

    private IEnumerator SetupCut3()
    {
        GachaMachineCut3 cut3 = CreateCut<GachaMachineCut3>("GameObject_Cut3", null);
        mCutList.Add(cut3);

        // Loads four piece prefabs in turn; prefabMap assigns one to each pair of rarities.
        var b_req = AssetBundleUtils.LoadGachaPiece("othello_b");
        yield return b_req;
        var b_prefab = b_req.GetAsset<GameObject>();
        var s_req = AssetBundleUtils.LoadGachaPiece("othello_s");
        yield return s_req;
        var s_prefab = s_req.GetAsset<GameObject>();
        var g_req = AssetBundleUtils.LoadGachaPiece("othello_g");
        yield return g_req;
        var g_prefab = g_req.GetAsset<GameObject>();
        var sr_req = AssetBundleUtils.LoadGachaPiece("othello_sr");
        yield return sr_req;
        var sr_prefab = sr_req.GetAsset<GameObject>();

        var prefabMap = new Dictionary<RarityType, GameObject>
        {
            {RarityType.C, b_prefab},
            {RarityType.C_plus, b_prefab},
            {RarityType.B, s_prefab},
            {RarityType.B_plus, s_prefab},
            {RarityType.A, g_prefab},
            {RarityType.A_plus, g_prefab},
            {RarityType.S, sr_prefab},
            {RarityType.S_plus, sr_prefab},
        };

        // Makes one inactive piece per card, in card order, for cut 3 to use.
        foreach (var card in mResult.Cards)
        {
            GameObject o = Instantiate(prefabMap[card.RarityType], Vector3.zero, Quaternion.identity) as GameObject;
            o.transform.parent = mMachineTf;
            o.SetActive(false);
            cut3.Othellos.Add(o);
        }
    }

    private T CreateCut<T>(string cutGoName, System.Action completeCallback) where T : IGachaMachineCut, new()
    {
        GameObject cutGo = mMachineTf.Find(cutGoName).gameObject;

        T cut = new T();
        // Hands each cut the result, the suffix, this component and its scene object. The cut's
        // completion runs the extra callback, if any, then NextCut.
        cut.Setup(mResult, mBestRarityString, this, cutGo, () =>
        {
            if (completeCallback != null)
            {
                completeCallback();
            }

            NextCut();
        });

        return cut;
    }

    private void NextCut()
    {
        // After the last cut (index 2 of 3), the owner's callback runs and the index resets to -1,
        // which halts Update.
        if (mActiveCutIndex >= mCutList.Count - 1)
        {
            if (mCompleteCallback != null)
            {
                mCompleteCallback();
            }
            mActiveCutIndex = -1;
            return;
        }

        mCutList[++mActiveCutIndex].Appear();
    }

    private void OnLeverPulled()
    {
        mLever.StopAttention();
        // Resumes scaled time, so the frozen cut starts moving.
        Time.timeScale = 1.0f;
    }
    #endregion

    #region Mask
    public void SetBlackMask(bool state)
    {
        SetMask(BlackMask, state);
    }

    public void SetWhiteMask(bool state)
    {
        SetMask(WhiteMask, state);
    }

    private void SetMask(Renderer mask, bool state)
    {
        // A mask is shown or hidden by toggling its object's active state.
        mask.gameObject.SetActive(state);
    }
    #endregion
}
