/*
 * Interpolates a float or Vector3 over time with an easing function and callbacks, driven each
 * frame by one hidden TweenEngine component created in a static constructor. Play registers a
 * tween with the engine, whose Update adds the frame's deltaTime to each tween until it reports
 * done, then clears IsPlaying and nulls its slot; Stop nulls the slot too. Null slots are swept
 * out periodically. ToRoutine wraps a tween as a Routine2 that plays it and yields until IsPlaying
 * turns false.
 */
using System;
using System.Collections;
using UnityEngine;

namespace BraleZo.ReversiD.Utils
{
  public class Tween
  {
    private class TweenEngine : MonoBehaviour
    {
      private static TweenEngine instance;
      /// <summary>
      /// Compared against DateTime.Now.Ticks, which count 100-nanosecond units, so null slots are
      /// swept at most once every five seconds.
      /// </summary>
      private static readonly long GC_Interval = 50000000;

      private long nextGCTime;

      private System.Collections.Generic.List<Tween> tweens;

      internal bool GlobalPause = false;

      static TweenEngine()
      {
        instance = new GameObject("_twnEngine_").AddComponent<TweenEngine>();
        instance.tweens = new System.Collections.Generic.List<Tween>();
      }

      internal static TweenEngine Instance
      {
        get
        {
          return instance;
        }
      }
     
      void Awake()
      {
        // The static constructor's AddComponent runs Awake before instance is assigned, so only a
        // second engine reaches this throw.
        if (instance != null)
        {
          throw new Exception("TweenEngine is a singleton");
        }

        GameObject.DontDestroyOnLoad(this);
      }

      void Update()
      {
        if (GlobalPause) return;

        // The count is read once, so tweens added by callbacks during this loop first update next
        // frame.
        int tweenCount = tweens.Count;
        if (tweenCount == 0) return;

        float deltaTime = Time.deltaTime;

        Tween tween;
        for (var i = 0; i < tweenCount; i++)
        {
          tween = tweens[i];
          if (tween == null) continue;

          if (tween.Update(deltaTime))
          {
            tween.IsPlaying = false;
            tweens[i] = null;
          }
        }

        var now = System.DateTime.Now.Ticks;
        if (nextGCTime < now)
        {
          nextGCTime = now + GC_Interval;
          gcTweens();
        }
      }

      void OnApplicationQuit()
      {
        Destroy(gameObject);
        Destroy(this);
      }

      internal void AddTween(Tween tween)
      {
        if (tweens.Contains(tween)) return;
        tweens.Add(tween);
      }

      internal void MarkAsGarbage(Tween tween)
      {
        if (!tweens.Contains(tween)) return;
        int index = tweens.IndexOf(tween);
        // The slot is nulled instead of removed so indices stay valid if this runs during the
        // Update loop.
        tweens[index] = null;
      }

      void gcTweens()
      {
        int c = tweens.Count;
        for (int i = c - 1; i >= 0; i--)
        {
          Tween tween = tweens[i];
          if (tween != null) continue;
          tweens.RemoveAt(i);
        }
      }
    }

    private System.Action action_start;
    private System.Action action_complete;
    private System.Action<float> action_update;
    private System.Action<Vector3> action_updateV3;

    /// <summary>実行時間</summary>
    public float time;
    /// <summary>待時間</summary>
    public float delay;

    float t;
    float t2;

    private System.Action<float> _Update;

    public Tween(float from = 0f, float to = 1f, float time = .4f, float delay = 0f, Easing easing = Easing.easeInOutExpo)
    {
      Initialize(time, delay);

      var fn = EaseType.GetEasing(easing);
      var diff = to - from;
      // Value is from + fn(0, 1, v) * (to - from); with from 10 and to 20, an eased result of 0.5
      // gives 15.
      _Update = new System.Action<float>(v =>
        { if (action_update != null) action_update(from + fn(0f, 1f, v) * diff); }
      );
    }

    public Tween(Vector3 from, Vector3 to, float time = .4f, float delay = 0f, Easing easing = Easing.easeInOutExpo)
    {
      Initialize(time, delay);

      var fn = EaseType.GetEasing(easing);
      var diff = to - from;
      _Update = new System.Action<float>(v =>
        action_updateV3(from + fn(0f, 1f, v) * diff)
      );
    }

    public static Tween Create(float from = 0f, float to = 1f, float time = .4f, float delay = 0f, Easing easing = Easing.easeInOutExpo)
    {
      return new Tween(from, to, time, delay, easing);
    }

    public static Tween TimeSlide(float time)
    {
      return new TimeSlide(time);
    }

    private void Initialize(float time, float delay)
    {
      this.time = time;
      this.delay = delay;
    }

    public Tween OnUpdate(System.Action<float> a) { action_update = a; return this; }
    public Tween OnUpdate(System.Action<Vector3> a) { action_updateV3 = a; return this; }

    public Tween OnStart(System.Action a) { action_start = a; return this; }
    public Tween OnComplete(System.Action a) { action_complete = a; return this; }

    public bool IsPlaying { get; private set; }
    public void Play() { TweenEngine.Instance.AddTween(this); IsPlaying = true; }
    public void Stop() { TweenEngine.Instance.MarkAsGarbage(this); IsPlaying = false; }
    /// <summary>
    /// Pausing removes the tween from the engine but keeps its elapsed time, so a later Play
    /// re-adds it and it continues from there.
    /// </summary>
    public void Pause() { Stop(); }

    public static void GlobalPause() { TweenEngine.Instance.GlobalPause = true; }
    public static void GlobalResume() { TweenEngine.Instance.GlobalPause = false; }

    public Routine2 ToRoutine()
    {
      return new TweenRoutine2(this);
    }

    internal bool Update(float delta)
    {
      t2 += delta;
      // t2 counts all time since Play and t only time after the delay; start fires and progress 0
      // is applied on the first frame past the delay.
      if (t2 <= delay) return false;
      if (t == 0f)
      {
        if (action_start != null) action_start();
        _Update(0f);
      }

      // Example: time 0.4, delay 0.1, frames of 0.04: the third frame starts it with t 0.04 and
      // progress 0.1; once t passes 0.4 it applies 1, completes, and returns true.
      t += delta;
      if (t > time)
      {
        _Update(1f);
        if (action_complete != null) action_complete();
        return true;
      }

      _Update(t / time);
      return false;
    }

    private class TweenRoutine2 : Routine2
    {
      private Tween _tween;
      public TweenRoutine2(Tween tween) : base(DoTween(tween))
      {
        _tween = tween;
      }

      static IEnumerator DoTween(Tween tween)
      {
        // Play runs on the routine's first step, not when ToRoutine is called.
        tween.Play();
        while (tween.IsPlaying)
          yield return null;
      }

      public override void Stop()
      {
        base.Stop();
        _tween.Stop();
      }
    }
  }
}
