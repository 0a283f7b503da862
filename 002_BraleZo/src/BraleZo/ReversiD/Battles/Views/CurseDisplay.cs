/*
 * Drives the curse marker shown on a battle target: the constructor attaches a location-sync
 * component with a size-dependent offset and finds the overlay particle, whose texture-sheet frame
 * shows the curse count. DoEffect points the sync at a target and returns a serial routine. That
 * routine first classifies the change as NEW, STAY or MORE by comparing the stored amount with the
 * new one, and for the full-size variant then plays a floating damage number after
 * SHOW_DAMAGE_DELAY. _currentCurseAmount is the state shared between DoEffect and Reset. Reset
 * sets it back to zero, so the next effect takes the NEW path and re-activates the UI.
 */
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Views
{
	public class CurseDisplay : BraleZo.ReversiD.Battles.Presentations.IGameObjectContainer
	{
		public static readonly float SHOW_DAMAGE_DELAY = 1.5f;

		private const int NUMBER_SIZE = 60;

		private BraleZo.ReversiD.Presentations.SyncLocation3D _sync;

		private Animator _anim;

		private bool _isMini;

		private int _currentCurseAmount;

		private BraleZo.ReversiD.Views.BitmapFontDisplay _numDisp;

		private UnityEngine.ParticleSystem.TextureSheetAnimationModule _curseAmountDisp;

		public UnityEngine.GameObject _curseUI { get; private set; }

		public CurseDisplayStatus Status { get; private set; }

		/// <summary>
		/// Builds a new single-element list holding the curse UI on each read.
		/// </summary>
		public System.Collections.Generic.List<UnityEngine.GameObject> Children
		{
			get
			{
				System.Collections.Generic.List<global::UnityEngine.GameObject> children = new System.Collections.Generic.List<global::UnityEngine.GameObject>();
				children.Add(_curseUI);
				return children;
			}
		}

		public CurseDisplay(global::UnityEngine.GameObject curseUI, bool isMini)
		{
			_curseUI = curseUI;
			_anim = _curseUI.GetComponent<Animator>();
			_isMini = isMini;
			// Reuses an existing sync component if one is present, so a cloned GameObject that
			// already carries one does not get a second.
			_sync = (_curseUI.GetComponent<BraleZo.ReversiD.Presentations.SyncLocation3D>() ?? _curseUI.AddComponent<BraleZo.ReversiD.Presentations.SyncLocation3D>());
			_sync.Offset = ((!isMini) ? new UnityEngine.Vector2(4f, -10f) : new UnityEngine.Vector2(1.5f, 0f));
			global::UnityEngine.GameObject overlay = _curseUI.transform.FindChild("ovrd").gameObject;
			if (overlay.GetComponent<ParticlePlaybackSync>() == null)
			{
				overlay.AddComponent<ParticlePlaybackSync>();
			}
			overlay.transform.localPosition = ((!isMini) ? UnityEngine.Vector3.zero : new UnityEngine.Vector3(0f, 0f, -0.05f));
			global::UnityEngine.Transform numberTransform = overlay.transform.FindChild("number");
			global::UnityEngine.ParticleSystem numberParticles = numberTransform.GetComponent<global::UnityEngine.ParticleSystem>();
			_curseAmountDisp = numberParticles.textureSheetAnimation;
			// Only the full-size variant gets a damage number; ShowDamage is only scheduled when
			// not mini, so the mini variant never touches the null _numDisp.
			if (!_isMini)
			{
				_numDisp = CreateNumDisp();
			}
		}

		public void ChangeCurseNum(int num)
		{
			// Counts above 9 are ignored, so the particle keeps showing its previous frame.
			if (num <= 9)
			{
				_curseAmountDisp.frameOverTime = GetFrameOverTime(num);
			}
		}

		private static global::UnityEngine.ParticleSystem.MinMaxCurve GetFrameOverTime(int count)
		{
			// Maps the count to a constant texture-sheet position of count divided by 16, for
			// example 3 gives 0.1875.
			float sheetFrame = (float)count / 16f;
			return new UnityEngine.ParticleSystem.MinMaxCurve(sheetFrame)
			{
				mode = ParticleSystemCurveMode.Constant,
				constant = sheetFrame,
				constantMin = 0f,
				constantMax = sheetFrame
			};
		}

		public CurseDisplay Clone()
		{
			// The copy goes through the constructor, whose component checks reuse the sync and
			// playback components already on the instantiated object.
			return new CurseDisplay((UnityEngine.GameObject)Object.Instantiate(_curseUI), _isMini);
		}

		public void Reset()
		{
			// Zeroing the amount makes the next DoEffect take the NEW branch, which re-activates
			// the hidden UI.
			ChangeCurseNum(1);
			_currentCurseAmount = 0;
			_curseUI.SetActive(false);
		}

		public void Destroy()
		{
			if (_sync != null)
			{
				Object.Destroy(_sync);
			}
			_sync = null;
			if (_anim != null)
			{
				Object.Destroy(_anim);
			}
			_anim = null;
			if (_curseUI != null)
			{
				Object.Destroy(_curseUI);
			}
			_curseUI = null;
			if (_numDisp != null)
			{
				_numDisp.Destroy();
			}
		}

		public System.Collections.IEnumerator DoEffect(pumpkin.display.DisplayObjectContainer target, int curseDamage, string uqid, int curseAmount)
		{
			// The target and sync are set as soon as DoEffect is called, while the status change
			// runs only when the returned routine is stepped.
			_sync.Target = target;
			EnableLocationSync();
			// The previous amount is captured now, before the field is overwritten, so the
			// deferred delegate compares old against new.
			int amount = _currentCurseAmount;
			_currentCurseAmount = curseAmount;
			return BraleZo.ReversiD.Utils.Routine2.Serial(new System.Collections.IEnumerator[]
			{
				BraleZo.ReversiD.Utils.Routine2.Func(delegate
				{
					if (amount == 0)
					{
						Status = CurseDisplayStatus.NEW;
						_curseUI.SetActive(true);
						ChangeCurseNum(_currentCurseAmount);
					}
					else if (amount == curseAmount)
					{
						Status = CurseDisplayStatus.STAY;
					}
					else
					{
						Status = CurseDisplayStatus.MORE;
						_anim.SetTrigger("isOverlay");
						ChangeCurseNum(_currentCurseAmount);
					}
				}),
				(!_isMini) ? BraleZo.ReversiD.Utils.Routine2.Then(SHOW_DAMAGE_DELAY, new System.Collections.IEnumerator[] { ShowDamage(target, curseDamage) }) : BraleZo.ReversiD.Utils.Routine2.Empty()
			});
		}

		/// <summary>
		/// Places the number 30 units above the target's origin in global space, starting 10 below
		/// that. It fades in while rising over 0.3s, holds for 1s, then fades out over 0.4s while
		/// drifting up to 15 above, and is hidden at the end.
		/// </summary>
		private System.Collections.IEnumerator ShowDamage(pumpkin.display.DisplayObjectContainer target, int curseDmg)
		{
			int topOffset = -15;
			int bottomOffset = 10;
			UnityEngine.Vector2 pos = target.localToGlobal(new UnityEngine.Vector2(0f, -30f));
			_numDisp.x = pos.x;
			_numDisp.y = pos.y + (float)bottomOffset;
			_numDisp.visible = false;
			// Damage is shown negated, so a curse damage of 5 displays as -5.
			_numDisp.Num = -curseDmg;
			return BraleZo.ReversiD.Utils.Routine2.Serial(new System.Collections.IEnumerator[]
			{
				BraleZo.ReversiD.Utils.Routine2.Func(delegate
				{
					_anim.SetTrigger("isDamage");
				}),
				BraleZo.ReversiD.Utils.Tween.Create(0f, 1f, 0.3f, 0f, BraleZo.ReversiD.Utils.Easing.easeInOutExpo).OnStart((System.Action)delegate
				{
					_numDisp.visible = true;
					_numDisp.alpha = 0f;
				}).OnUpdate((System.Action<float>)delegate(float v)
				{
					_numDisp.alpha = v;
					_numDisp.y = pos.y + (float)bottomOffset * (1f - v);
				})
					.ToRoutine(),
				BraleZo.ReversiD.Utils.Routine2.Wait(1f),
				BraleZo.ReversiD.Utils.Tween.Create(1f, 0f, 0.4f, 0f, BraleZo.ReversiD.Utils.Easing.easeInOutExpo).OnStart((System.Action)delegate
				{
					_numDisp.visible = true;
					_numDisp.alpha = 0f;
				}).OnUpdate((System.Action<float>)delegate(float v)
				{
					_numDisp.y = pos.y + (float)topOffset * (1f - v);
					_numDisp.alpha = v;
				}).OnComplete((System.Action)delegate
				{
					_numDisp.visible = false;
				}).ToRoutine()
			});
		}

		private BraleZo.ReversiD.Views.BitmapFontDisplay CreateNumDisp()
		{
			global::BraleZo.ReversiD.Views.BitmapFontDisplay bitmapFontDisplay = BraleZo.ReversiD.Views.BitmapFontDisplay.Create(BraleZo.ReversiD.Common.NumberStyle.PINK84, BraleZo.ReversiD.Common.Align.CENTER, 0.95f);
			bitmapFontDisplay.Size = NUMBER_SIZE;
			bitmapFontDisplay.name = "curseValue";
			Overlay2DCamera.AddToDisplayList(bitmapFontDisplay, true, BraleZo.ReversiD.Utils.Layer.CONTENT);
			return bitmapFontDisplay;
		}

		public void EnableLocationSync()
		{
			if (!(_sync == null))
			{
				_sync.enabled = true;
			}
		}

		public void UnableLocationSync()
		{
			if (!(_sync == null))
			{
				_sync.enabled = false;
			}
		}
	}
	/// <summary>
	/// Each time the GameObject is enabled, for example when the curse UI is set active on a NEW
	/// effect, this component replays its particle system through ParticleManager.
	/// </summary>
	public class ParticlePlaybackSync : MonoBehaviour
	{
		private UnityEngine.ParticleSystem _particle;

		private void Awake()
		{
			_particle = GetComponent<UnityEngine.ParticleSystem>();
		}

		private void OnEnable()
		{
			BraleZo.ReversiD.Battles.Presentations.ParticleManager.PlayParticle(_particle, 3f, true);
		}
	}
}
