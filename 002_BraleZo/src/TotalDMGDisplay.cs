/*
 * Shows a running damage or heal total centred above or below an HP bar, and resets it each turn.
 * AddValue adds to the total, counts the number up, shows the display and gives the bounce an
 * upward push. Showing restarts a timer that fades the display out after LIFE_TIME. _twn holds
 * whichever show, count or hide animation is running, so starting a new one stops the previous
 * one. Once started, the Bounce coroutine runs until Destroy and moves the inner container.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

public class TotalDMGDisplay : DisplayObjectContainer, IDestroyable
{
	public NumberDisplay DmgNum { get; protected set; }
	
	private readonly DisplayObjectContainer _container;
	private int _currentTurn; //ターンが変わったら表示をリセットする
	private int _currentValue;

	private Routine2 _twn, _timer;
	private IEnumerator bounce;

	private string prefix;
	
	private float _up;
	private float _offset;
	private readonly float _increase = 1.4f;
	private readonly float _decrease = 0.97f;
	private readonly float _grav = 1.5f;
	private readonly float _acc = 15f;
	private readonly float LIFE_TIME = 1.2f;
	

	public TotalDMGDisplay(int startValue, NumberStyle style, int size, PlayerType type)
	{
		// A style whose name contains "RED" gets a "-" prefix, and any other style gets "+".
		prefix = style.ToString().Contains("RED") ? "-" : "+";
		var v = (type == PlayerType.PLAYER) ? (HpBar) PlayerUI.Instance.Hpbar : (HpBar) EnemyUI.Instance.Hpbar;
		SetLocation(v);

		// AddValue resets the total when the turn it receives differs from the stored turn,
		// starting from turn 1.
		_currentTurn = 1;
		_currentValue = startValue;
		_container = new DisplayObjectContainer();
		addChild(_container);

		DmgNum = CreateBasicATK(style, size);
		_container.addChild(DmgNum);
		UpdateValue(_currentValue);
		
		alpha = 0;
		visible = false;
		
		Overlay2DCamera.AddToDisplayList(this, true, Layer.CONTENT);
	}

	public void Destroy()
	{
		StopAnim();

		if (DmgNum != null) DmgNum.Destroy();
		DmgNum = null;
		
		UnityUtils.StopCoroutine(bounce);
		bounce = null;
	}

	public void ResetAnimation()
	{
		StopAnim();
		_container.y = 0;
	}
	
	public void ResetCurrentValue()
	{
		_currentValue = 0;
		UpdateValue(_currentValue);
	}

	public void SetLocation(HpBar hpbar)
	{
		// The display sits 77 above the player's bar or 13 below any other bar, in the bar's
		// parent space, and is then centred horizontally on the screen.
		var d = hpbar.parent is PlayerUI ? hpbar.y - 77 : hpbar.y + 13;
		var p = (hpbar.parent).localToGlobal(new Vector2(0, d));
		p.x = Screen.width / 2;
		x = p.x;
		y = p.y;
	}

	
	
	public IEnumerator Show()
	{
		// The routine is built lazily, so the display is shown and the timer restarted only when
		// the routine runs.
		return Routine2.Lazy(() => Routine2.Serial(
			Routine2.Func(() => {
				alpha = 1;
				visible = true;
			}),
			Routine2.Func(StartBounce),
			Routine2.Func(ResetAndStartHideTimer)
		));
	}
	
	private void StartBounce()
	{
		if (bounce != null) return;
		bounce = Bounce();
		UnityUtils.StartCoroutine(bounce);
	}

	public IEnumerator Hide()
	{
		StopAnim();
		// If the display is not fully shown, there is nothing to fade out.
		if (alpha < 1f) return Routine2.Empty();
		_twn = Tween.Create(1f, 0f, 0.6f, 0f, Easing.easeOutExpo).OnUpdate(v =>
			{
				alpha = v;
				// As alpha falls to 0, the container rises to -70.
				_container.y = (1f - v) * -70f;
			}).ToRoutine();

		return _twn;
	}

	public void AddValue(int addValue, int turnCount)
	{ 
		if (_currentTurn != turnCount)
		{
			ResetAnimation();
			ResetCurrentValue();
		} 
		_currentTurn = turnCount;
		
		var ba = _currentValue;
		_currentValue += addValue;

		StopAnim();
		StopTimer();

		_twn = Routine2.Parallel(
			Show(),
			Tween.Create(ba, _currentValue, 0.4f, 0f, Easing.linear).OnUpdate(v =>
			{
				UpdateValue((int)v);
			}).OnComplete(() =>
			{
				UpdateValue(_currentValue);
			}).ToRoutine()
		);
		UnityUtils.StartCoroutine(_twn);
		// Each addition pushes upward by 15, and repeated calls stack. Bounce reads this impulse
		// on its next frame.
		_up -= _acc;
	}

	public void ResetAndStartHideTimer()
	{
		// A zero total never starts the hide timer, so it stays on screen until hidden some other
		// way.
		if (_currentValue == 0) return;
		
		StopTimer();
		
		_timer = Routine2.FromEnumerator(StartHideTimer());
		UnityUtils.StartCoroutine(_timer);
	}

	private IEnumerator StartHideTimer()
	{
		return Routine2.Serial(
			Routine2.Wait(LIFE_TIME),
			Routine2.Lazy(() => Hide()),
			Routine2.Func(ResetAnimation)
		);
	}

	private void StopTimer()
	{
		if (_timer != null) _timer.Stop();
		_timer = null;
	}

	private void StopAnim()
	{
		if (_twn == null) return;
		_twn.Stop();
		_twn = null;
	}

	private void UpdateValue(int v)
	{
		if (DmgNum == null) return;
		DmgNum.String = prefix + v;
	}

	private NumberDisplay CreateBasicATK(NumberStyle style, int size)
	{
		
		var num = NumberDisplay.Create(LinkageSWF.BATTLE_HP_BAR, style, Align.CENTER, 0.9f);
		num.Size = size;
		num.name = string.Format("TOTAL_{0}", style);
		
		return num;
	}

	//動き
	private IEnumerator Bounce()
	{
		while (true)
		{
			if (_up != 0)
			{
				// Starting at _up = -15, one step gives _offset -15 and then _up = -15 × 0.97 +
				// 1.5 = -13.05. Rising speed decays and falling speed grows by 1.4× until the
				// offset passes 0.
				_offset += _up;
				_up *= _up < 0 ? _decrease : _increase;
				_up += _grav;
			
				if (_offset > 0)
				{
					_offset = 0;
					// The bounce reverses at one tenth of the speed, and any speed under 0.5
					// either way stops it.
					_up *= -0.1f;
					if ((_up > 0 && _up < 0.5f) || (_up < 0 && _up > -0.5f)) _up = 0;//バウンドの最後の動かし方が面白くない
				}
				else if (_offset < -70)
				{
					// If the offset goes above -70, it is pulled back to -50.
					_offset = -50;
				}
				_container.y = _offset;
			}
			yield return null;
		}
	}
}
