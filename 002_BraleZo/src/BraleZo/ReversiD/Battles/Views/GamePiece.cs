/*
 * A board piece component that shows one character card: a child body, a flare particle system, a
 * skill-icon slot under the Icon child, and a thumbnail object. RegisterChara builds the thumbnail
 * and then records the card's identity. Setting Region colours the body and activates the object.
 * Prevent, UnPrevent and SetTrapStatus switch an avoid mark, a secret texture and the skill icon,
 * while Flip, Win and Lose drive the board animations and particles. Reset clears this state and
 * deactivates the object, and ReturnToPool hands the piece back to BattleObjectPool.PiecePool.
 */
using UnityEngine;
using System.Collections;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Battles.Presentations.Pieces;
using BraleZo.ReversiD.Common;
using pumpkin.display;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Battles.Views
{
    public class GamePiece : MonoBehaviour , ICanPrevent, IResetable
    {
        public static readonly float PositionY = 1.2f;

        public GameObject Body { get; private set; }
        private GameObject Icon;
        private GameObject AvoidMark;
        /// <summary>
        /// Face texture kept so that clearing IsSecret can bake it back over the question texture;
        /// BuildTumbnail fills it, and Reset and DisposeCharaThumb clear it.
        /// </summary>
        private Texture2D thumbTx;

        public IGamePieceThumbnail Thumb { get; private set; }
        public ParticleSystem Piece_flare { get; private set; }
        public Tribe Tribe { get; private set; }
        public string CharaId { get; private set; }
        public string CardUqId { get; private set; }
        public string VoiceId { get; private set; }
        public bool HasRichVoice { get; private set; }
        private SkillIconLv skillIcon;

        private bool isSecret;
        private bool IsPrevent;
        public bool IsLock { get { return false; } }
        private bool isTrapPiece;

        /// <summary>
        /// Routine created by ShowFrare; HideFrare and HideFrareImmidiate stop it before they stop
        /// and rewind the particle system.
        /// </summary>
        private Routine2 flarePlay;
        private Common.Region region;

        public virtual void Awake()
        {
            // The prefab must have children named PieceBody, Piece_flare and Icon; if one is
            // missing, FindChild returns null and the chained access throws here.
            Body = gameObject.transform.FindChild("PieceBody").gameObject;
            Piece_flare = transform.FindChild("Piece_flare").GetComponent<ParticleSystem>();
            Icon = transform.FindChild("Icon").gameObject;
        }

        void OnDestroy()
        {
            DisposeCharaThumb();
            StopBlinkSkillIcon();
            DestroySkillIcon();
            DisposeAvoidMark();
            Destroy(gameObject);
            if (Piece_flare != null && Piece_flare.gameObject != null)
            {
                Destroy(Piece_flare.gameObject);
            }
        }

        //
        // IResetable

        public void Reset()
        {
            // Returns the piece to its reusable state. Body and Icon are re-enabled here because
            // Lose turns the body off.
            CharaId = null;
            CardUqId = null;
            VoiceId = null;
            isSecret = false;
            IsPrevent = false;
            isTrapPiece = false;
            Tribe = Tribe.UNKNOWN;
            region = Region.UNKNOWN;
            RemoveVoice();
            // The piece stays inactive until the Region setter is given a side other than UNKNOWN.
            gameObject.SetActive(false);
            Body.SetActive(true);
            Icon.SetActive(true);

            DisposeAvoidMark();
            // The thumbnail object is kept and only reset; BuildTumbnail replaces it only when its
            // type differs from the one needed.
            thumbTx = null;
            if (Thumb != null)
            {
                Thumb.Reset();
            }
            DestroySkillIcon();
            HideFrareImmidiate();
            RemoveInteraction();
        }

        public void AttachInteraction(string uqid)
        {
            // Only one interaction component is attached per piece: a later call with a different
            // uqid keeps the first registration.
            PieceOnBoardInteraction pieceEventHandler = gameObject.GetComponent<PieceOnBoardInteraction>();
            if (pieceEventHandler != null)
            {
                return;
            }
            PieceOnBoardInteraction handler = gameObject.AddComponent<PieceOnBoardInteraction>();
            handler.RegisterInteraction(uqid);
        }

        void RemoveInteraction()
        {
            PieceOnBoardInteraction interaction = gameObject.GetComponent<PieceOnBoardInteraction>();
            if (interaction == null)
            {
                return;
            }
            Destroy(interaction);
        }

        public override string ToString()
        {
            return string.Format("GamePiece[{0}]{1}", gameObject.name, region);
        }

        public void ReturnToPool()
        {
            BattleObjectPool.PiecePool.Return(this);
        }

        //

        public IEnumerator RegisterChara(string charaID, string cardUqId, bool isPlayersPiece, Tribe tribe, string skillID, int skillLv, bool hasRichVoice, string voiceId)
        {
            // Routine.Serial runs the thumbnail build first. The name, skill icon and identity
            // fields are set inside the Routine.Func callback, not when this method is called, so
            // CharaId (which Win checks) changes only once the returned routine reaches that step.
            return Routine.Serial(
                BuildTumbnail(charaID, cardUqId, isPlayersPiece),
                Routine.Func(() =>
                {
                    // The card id is appended to the object name, which ToString reports.
                    gameObject.name += "_" + cardUqId;
                    BuildSkillIcon(skillID, skillLv);
                    CardUqId = cardUqId;
                    Tribe = tribe;
                    CharaId = charaID;
                    VoiceId = voiceId;
                    HasRichVoice = hasRichVoice;
                })
            );
        }

        /// <summary>
        /// Summon overload: it builds a SummonThumbnail keyed by tribe and activates the skill icon
        /// as soon as it is built. The other overload leaves activation to SetTrapStatus or
        /// ActivateSkillIcon.
        /// </summary>
        public IEnumerator RegisterChara(string charaID, string cardUqId, Tribe tribe, string skillID, int skillLv, bool hasRichVoice, string voiceId)
        {
            return Routine.Serial(
                BuildTumbnail(charaID, tribe),
                Routine.Func(() =>
                {
                    gameObject.name += "_" + cardUqId;
                    BuildSkillIcon(skillID, skillLv);
                    ActivateSkillIcon();
                    CardUqId = cardUqId;
                    Tribe = tribe;
                    CharaId = charaID;
                    VoiceId = voiceId;
                    HasRichVoice = hasRichVoice;
                })
            );
        }

        IEnumerator BuildTumbnail(string charaID, string charaUqId, bool isPlayersPiece)
        {
            // An existing thumbnail is reused only if it is already a GamePieceThumbnail; any
            // other kind, or none, is destroyed and replaced by a new CharaThumb instance parented
            // to this piece.
            if (Thumb == null || !(Thumb is GamePieceThumbnail))
            {
                DisposeCharaThumb();
                GameObject thumbGo = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.CharaThumb);
                Thumb = new GamePieceThumbnail(thumbGo);
                Thumb.SetParent(transform);
            }
            Thumb.Initialize(charaID, charaUqId, isPlayersPiece);
            // In first-play game mode the asset-bundle load is skipped, and thumbTx keeps whatever
            // value it had.
            if( !ApplicationSettings.IsGameModeFirstPlay )
            {
                AssetBundleLoadAssetOperation op = AssetBundleUtils.LoadChara(charaID, "Piece");
                // Polls the load once per frame until keepWaiting is false, then takes the Piece
                // texture for this character from the bundle.
                while (op.keepWaiting)
                {
                    yield return null;
                }
                thumbTx = op.GetAsset<Texture2D>();
            }
            yield break;
        }

        IEnumerator BuildTumbnail(string charaID, Tribe tribe)
        {
            if (Thumb == null || !(Thumb is SummonThumbnail))
            {
                DisposeCharaThumb();
                GameObject thumbGo = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.CharaThumb);
                Thumb = new SummonThumbnail(thumbGo);
                Thumb.SetParent(transform);
            }

            // 初期化
            Thumb.Initialize(charaID, tribe);

            // The summon texture is read back from the thumbnail's material after Initialize, so
            // IsSecret can bake it back later.
            MeshRenderer mr = Thumb.gameObject.GetComponent<MeshRenderer>();
            thumbTx = mr.sharedMaterial.mainTexture as Texture2D;

            yield break;
        }

        public void SyncAtlasToThumb()
        {
            if(Thumb == null)
            {
                Debug.LogError("Thumb is null");
                return;
            }
            // Re-applies the thumbnail's initial mapping. The method logs an error and returns if
            // no thumbnail has been built.
            Thumb.Sync(true);
        }

        public IEnumerator GoneCharaThumb()
        {
            // Hides the thumbnail at once, then yields one frame.
            Thumb.Hide();
            yield return null;
        }

        public IEnumerator BackCharaThumb(SubstanceMode mode)
        {
            // Thumb.Back is called inside the lambda given to Routine2.Lazy, not at call time, so
            // the Thumb read is whatever it is when that lambda runs.
            return Routine2.Lazy(() =>
                {
                    return Thumb.Back(mode);
                });
        }

        //

        private void DisposeCharaThumb()
        {
            if (Thumb != null)
            {
                Thumb.Destroy();
            }
            Thumb = null;
            thumbTx = null;
        }

        #region Secret

        public bool IsSecret
        {
            get { return isSecret; }
            private set
            { 
                // Returns early when the value is unchanged, so the texture is baked only on a
                // real change. true bakes the embedded question texture with Tribe.UNKNOWN, and
                // false bakes the stored thumbTx with the piece's Tribe.
                if (isSecret == value)
                {
                    return;
                }
                else
                {
                    isSecret = value;
                    this.Thumb.SetTexture(!value ? thumbTx : BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.question), !value ? Tribe : Tribe.UNKNOWN);
                }
            }
        }

        #endregion

        public void SetTrapStatus(bool isTrap, bool comboIconVisiblity)
        {
            isTrapPiece = isTrap;
            // A trap hides its face unless the combo icon is to be visible. For example,
            // isTrap=true with comboIconVisiblity=false gives IsSecret=true, while isTrap=false
            // always gives IsSecret=false.
            IsSecret = isTrap && !comboIconVisiblity;
            // isTrapPiece and IsSecret are assigned before this branch, so ActivateSkillIcon sees
            // the new values when it checks them.
            if (isTrap)
            {
                DeActivateSkillIcon();
            }
            else
            {
                ActivateSkillIcon();
            }
        }

        //
        // Prevent

        private void BuildAvoidMark()
        {
            // Created on first use by ShowAvoidMark. The mark lies flat (90° about X) at height
            // 0.121 above the piece, at double scale, on the same layer number the thumbnails use.
            this.AvoidMark = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.AvoidMark);
            AvoidMark.name = "AvoidMark";
            AvoidMark.transform.parent = transform;
            AvoidMark.transform.localPosition = new Vector3(0.0f, 0.121f, 0.0f);
            AvoidMark.transform.localRotation = Quaternion.Euler(new Vector3(90.0f, 0.0f, 0.0f));
            AvoidMark.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
            AvoidMark.gameObject.layer = 14;
            AvoidMark.GetComponent<Renderer>().material.mainTexture = BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.void_mini);
        }

        private void ShowAvoidMark()
        {
            if (AvoidMark == null)
            {
                BuildAvoidMark();
            }
            AvoidMark.GetComponent<Renderer>().enabled = true;
        }

        private void HideAvoidMark()
        {
            if (AvoidMark == null)
            {
                return;
            }
            AvoidMark.GetComponent<Renderer>().enabled = false;
        }

        private void DisposeAvoidMark()
        {
            Destroy(AvoidMark);
            AvoidMark = null;
        }

        private IEnumerator ShowAvoidEffect()
        {
            // A temporary GamePieceThumbnail built from CharaThumb and textured with the void
            // effect. Two tweens run in parallel: one moves its local height from 0.5 toward
            // 0.121, the avoid mark's height, and the other drives the shader's _Transparent value
            // from 1 toward 0. The temporary object is destroyed once both finish.
            GameObject avoidGo = BattleEmbededResourceLoader.Instantiate<GameObject>(BattleEmbededResource.CharaThumb);
            GamePieceThumbnail avoidThumb = new GamePieceThumbnail(avoidGo);
            avoidThumb.SetTransform(new Vector3(0, 0.5f, 0), Quaternion.identity, new Vector3(2, 2, 2), transform);
            avoidThumb.gameObject.layer = 14;
            avoidGo.GetComponent<Renderer>().material.mainTexture = BattleEmbededResourceLoader.Load<Texture2D>(BattleEmbededResource.void_effect);
            return Routine2.Serial(
               Routine2.Parallel(
                   Tween.Create(0.5f, 0.121f, 0.7f, 0, Easing.easeOutExpo).OnUpdate((v) =>
                   {
                       avoidGo.transform.localPosition = new Vector3(0, v, 0);
                   }).ToRoutine(),
                   Tween.Create(1.0f, 0f, 0.7f, 0, Easing.easeInOutExpo).OnUpdate((v) =>
                   {
                       avoidGo.GetComponent<Renderer>().material.SetFloat("_Transparent", v);
                   }).ToRoutine()
               ),
               Routine2.Func(() =>
               {
                   avoidThumb.Destroy();
               })
           );
        }

        //
        // Skill

        private void BuildSkillIcon(string skillID, int lv)
        {
            // UNKNOWN, DEBUFF and POISON skill types create no icon and leave skillIcon as it was;
            // every other type creates a SkillIconLv under Icon at the given level.
            SkillType hoge = CommonDefinition.SkillIdToSkillType(skillID);
            if (hoge == SkillType.UNKNOWN) {
                return;
            }

            if (hoge == SkillType.DEBUFF)
            {
                return;
            }

            if (hoge == SkillType.POISON) {
                return;
            }

            this.skillIcon = SkillIconLv.Create(Icon, skillID, lv);
        }

        public void RecoverySkillIcon()
        {
            if (skillIcon == null)
            {
                return;
            }
            skillIcon.Recovery();
        }

        public void ActivateSkillIcon()
        {
            if (skillIcon == null)
            {
                return;
            }
            // The icon stays inactive while the face is secret or the piece is a trap.
            if (isSecret)
            {
                return;
            }

            if (isTrapPiece)
            {
                return;
            }
            skillIcon.Activate();
        }

        private void DeActivateSkillIcon()
        {
            if (skillIcon == null)
            {
                return;
            }
            skillIcon.DeActivate();
        }

        public void DestroySkillIcon()
        {
            // Stops any blink before destroying, so Blink stops animating this icon.
            StopBlinkSkillIcon();
            if (skillIcon == null)
            {
                return;
            }
            skillIcon.Destroy();
            skillIcon = null;
        }

        public void StartBlinkSkillIcon()
        {
            if (skillIcon == null)
            {
                return;
            }
            // The blink runs between 0.9x and 1.4x the icon's initial scale. Each update sets a
            // uniform scale v and alpha clamp01(2v), so alpha is 1 whenever v is at least 0.5; for
            // example, v=0.3 gives alpha 0.6.
            DisplayObject target = skillIcon;
            float prevScale = 1.0f;
            float blinkInAmp = skillIcon.InitialScale * 0.9f;
            float blinkOutAmp = skillIcon.InitialScale * 1.4f;
            System.Action<DisplayObject, float> onUpdate = (disp, v) =>
            {
                disp.scaleY = disp.scaleX = v;
                disp.alpha = Mathf.Clamp01(v*2);
            };
            Blink.StartBlink(target, prevScale, blinkInAmp, blinkOutAmp, onUpdate, BlinkType.SOFT, 0f);
        }

        public void StopBlinkSkillIcon()
        {
            if (skillIcon == null)
            {
                return;
            }
            Blink.StopBlink(skillIcon);
            // After stopping the blink, the scale is restored from wherever the blink left it.
            skillIcon.ResetScale();
        }

        public void AdjustSkillIconPos()
        {
            if (skillIcon == null)
            {
                return;
            }
            skillIcon.AdjustPosition();
        }

        //
        // Prevent

        public IEnumerator EternalPrevent()
        {
            // The Parallel group starts empty and is filled inside the first step, so the serial
            // routine then waits on the new icon's Show animation. It swaps any skill icon for the
            // AVOID icon at level 0, and unlike Prevent it does not touch IsPrevent or the avoid
            // mark.
            Routine2 flare = Routine2.Parallel();
            return Routine2.Serial(
                Routine2.Func(()=>
                {
                    DestroySkillIcon();
                    skillIcon = SkillIconLv.Create(Icon, "AVOID", 0);
                    skillIcon.Activate();
                    flare.Add(skillIcon.Show());
                }),
                flare
            );
        }

        public IEnumerator Prevent()
        {
            // IsPrevent makes repeated calls return an empty routine. The flag is set at call
            // time, before the returned effect runs, and the mark appears only after the effect.
            if (this.IsPrevent)
            {
                return Routine2.Empty();
            }
            IsPrevent = true;
            return Routine2.Serial(
                    ShowAvoidEffect(),
                    Routine2.Func(()=>{ ShowAvoidMark();})
                );
        }

        public IEnumerator UnPrevent()
        {
            // Mirror of Prevent: the flag clears at call time and the mark is hidden when the
            // returned routine runs.
            if (!this.IsPrevent)
            {
                return Routine2.Empty();
            }
            IsPrevent = false;
            return Routine2.Parallel(
                Routine2.Func(()=>{ HideAvoidMark();})
            );
        }


        public void Lock(bool useIcon = true)
        {
        }

        public void UnLock()
        {
        }


        public IEnumerator ShowFrare()
        {
            HideFrare();
            flarePlay = Routine2.FromEnumerator(this.FrareTask());
            return flarePlay;
        }

        /// <summary>
        /// Starts the particle system and pauses it once its time reaches 0.5, leaving the flare
        /// frozen until HideFrare resumes it.
        /// </summary>
        public IEnumerator FrareTask() {
            Piece_flare.Play();
            while (Piece_flare.time < 0.5f) {
                yield return null;
            }
            Piece_flare.Pause();
        }

        /// <summary>
        /// Stops the ShowFrare routine, resumes the system, waits until it has played its full
        /// duration, then stops it and rewinds it to time 0.
        /// </summary>
        public IEnumerator HideFrare()
        {
            if (flarePlay != null)
            {
                flarePlay.Stop();
            }
            flarePlay = null;

            Piece_flare.Play();
            while (Piece_flare.time < Piece_flare.duration)
            {
                yield return null;
            }
            Piece_flare.Stop();
            Piece_flare.time = 0;
        }

        /// <summary>
        /// Same stop and rewind without waiting for playback; Reset uses it.
        /// </summary>
        private void HideFrareImmidiate()
        {
            if (flarePlay != null)
            {
                flarePlay.Stop();
            }
            flarePlay = null;

            Piece_flare.Stop();
            Piece_flare.time = 0;
        }

        //
        //

        internal Common.Region Region
        {
            get { return region; }
            set
            {
                // UNKNOWN is ignored. Any other side colours the body and reactivates a piece that
                // Reset deactivated.
                if (value == Region.UNKNOWN)
                {
                    return;
                }

                region = value;
                SetBlackOrWhiteByRegion();
                gameObject.SetActive(true);
            }
        }

        private void SetBlackOrWhiteByRegion()
        {
            // Clears the piece's own rotation and turns only the body: WHITE rotates it -180 about
            // Z and BLACK resets it. Any other value leaves the body's rotation unchanged.
            transform.localRotation = Quaternion.Euler(Vector3.zero);

            switch (region)
            {
                case Region.WHITE:
                    Body.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -180));
                    break;
                case Region.BLACK:
                    Body.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    break;
            }
        }

        public void Flip(Common.Region region, Vector3 direction)
        {
            if (Thumb != null)
            {
                Thumb.Reset();
            }

            // This runs while region still holds the previous side; the new side is stored only at
            // the end of Flip.
            SetBlackOrWhiteByRegion();
            // Yaws the whole piece by the angle MathUtils.AngleVec2 gives between direction and
            // Vector3.right. The rotation is cleared after GamePieceBehaviour.Flip finishes.
            float v = MathUtils.AngleVec2(direction, Vector3.right);
            transform.localRotation = Quaternion.Euler(new Vector3(0, v, 0));
            // Started on the UnityUtils coroutine runner, so Flip returns before the animation
            // ends and the state changes below take effect at once.
            UnityUtils.StartCoroutine(Routine2.Serial(
                    GamePieceBehaviour.Flip(this),
                    Routine2.Func(() =>
                    {
                        transform.localRotation = Quaternion.Euler(Vector3.zero);
                    })
                ));

            // The avoid mark is hidden but kept, and IsPrevent is left unchanged.
            if (AvoidMark != null)
            {
                AvoidMark.SetActive(false);
                AvoidMark.GetComponent<Renderer>().enabled = false;
            }

            DestroySkillIcon();
            Tribe = Tribe.UNKNOWN;
            this.region = region;
        }


        //

        public void Win()
        {
            // Only a piece with a registered character spawns star particles, at its screen
            // position.
            if (string.IsNullOrEmpty(CharaId))
            {
                return;
            }
            ParticleManager.Instance.CreateBasicParticle_On_OVLPCam(BattleBasicParticle.STAR2, UnityUtils.WorldToScreen(this.transform.position, null), 3);
        }

        public void Lose()
        {
            // Smoke appears at the piece's screen position. The thumbnail and body are hidden, and
            // Reset turns the body back on.
            ParticleManager.Instance.CreateBasicParticle_On_OVLPCam(BattleBasicParticle.SMOKE, UnityUtils.WorldToScreen(this.transform.position, null), 3);

            // skill
            if (Thumb != null)
            {
                Thumb.Hide();
            }
            Body.SetActive(false);
            DestroySkillIcon();
        }

        public void RemoveVoice()
        {
            HasRichVoice = false;
        }
    }
}
