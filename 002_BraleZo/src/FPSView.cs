/*
 * An on-screen performance overlay that is active only if ApplicationSettings.FPSViewEnabled is
 * set when it wakes. Update samples frame time, the generation-0 GC count and managed memory each
 * frame, recording the timing and memory at each collection and the peak usage. OnGUI rebuilds a
 * text report from those fields plus Profiler memory figures. It draws the report with a button
 * that forces a collection and unloads unused assets. When WarningMonoHeap is set, large jumps in
 * the mono heap pause the editor.
 */
using System.Text;

using UnityEngine;
using BraleZo.ReversiD.Common;

public class FPSView : MonoBehaviour {

    public bool WarningMonoHeap { get; set; }
    public bool DisplayFPS { get; set; }
    Rect buttonRect;
    Rect bgRect;
    Rect statRect;
    int fontSize;
    GUIStyle labelStyle;
    float deltaTime = 0f;
    int fps;
    int currentFps;

    int gcCount;
    int lastGCCount = 0;
    float lastGCRealTimeSinceStartUp;
    float lastGCDeltaTime;

    float usedFrameDeltaTimeInGC;

    /// <summary>
    /// Starts far in the past so the first Update takes a memory sample immediately.
    /// </summary>
    float lastAllocSet = -9999;
    long recentInscreaseHeapSize;
    long lastAllocMemory;
    long allocMem;
    long collectAlloc;
    long peakUsedHeapSize;

    uint heap;
    uint usedHeapSize;

    bool happendGCFlag;

    StringBuilder text = new StringBuilder();

	void Awake () {
        // A disabled component gets no Update or OnGUI calls, so the overlay costs nothing when
        // the setting is off.
        enabled = ApplicationSettings.FPSViewEnabled;

        if (!enabled) return;
        Debug.Log("Screen.dpi is " + Screen.dpi);
        Debug.Log("Screen.width is " + Screen.width);

        DisplayFPS = true;

        // Sizes scale from a 409-wide reference. For example, a width of 1080 gives scale 2.64, a
        // 132-unit button and fontSize floor(42.25) = 42.
        float scale = Screen.width / 409f;
        var buttonSize = 50f * scale;

        buttonRect = new Rect(Screen.width - buttonSize, 0, buttonSize, buttonSize);
        bgRect = new Rect(0, buttonRect.yMax, Screen.width, Screen.height * 0.4f);
        statRect = new Rect(5, buttonRect.yMax + 5, bgRect.width, bgRect.height);
        fontSize = Mathf.FloorToInt(16f * scale);

        labelStyle = new GUIStyle();
        labelStyle.fontSize = fontSize;
        var state = new GUIStyleState();
        state.textColor = Color.green;
        labelStyle.normal = state;
        labelStyle.hover.textColor = Color.red;
    }
	
	// Update is called once per frame
	void Update () {

        deltaTime = Time.deltaTime;
        // For example, a deltaTime of 0.0167 s rounds to 60.
        currentFps = Mathf.RoundToInt(1f / deltaTime);

        gcCount = System.GC.CollectionCount(0);

        if (lastGCCount != gcCount) {
            happendGCFlag = true;
            lastGCCount = gcCount;
            lastGCDeltaTime = Time.realtimeSinceStartup - lastGCRealTimeSinceStartUp;
            lastGCRealTimeSinceStartUp = Time.realtimeSinceStartup;
            usedFrameDeltaTimeInGC = Time.deltaTime;
            // allocMem still holds the previous frame's reading here, so collectAlloc is the
            // memory level just before the collection.
            collectAlloc = allocMem;
        }

        allocMem = System.GC.GetTotalMemory(false);

        // 最大値を記録
        peakUsedHeapSize = allocMem > peakUsedHeapSize ? allocMem : peakUsedHeapSize;

        // 増えたメモリを取得
        if (Time.realtimeSinceStartup - lastAllocSet > 0.3f) {

            // The difference is taken at most every 0.3 s of real time and can be negative after a
            // collection. The first sample reports the whole heap, because lastAllocMemory starts
            // at 0.
            long recent = allocMem - lastAllocMemory; // 確保しているメモリ

            lastAllocMemory = allocMem;
            lastAllocSet = Time.realtimeSinceStartup;

            recentInscreaseHeapSize = recent;
        }

        if (WarningMonoHeap) {
            uint monoUsedSize = UnityEngine.Profiler.GetMonoUsedSize();

            // 増分
            if (heap < monoUsedSize) {

                uint inc = monoUsedSize - heap;

                // heap is 0 on the first reading, so startup never triggers. For example,
                // 1,000,000 to 1,100,000 gives inc = 100,000; that logs 97 (KB) and pauses the
                // editor.
                if (heap != 0 && inc >= 85000) {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(inc / 1024);
                    Debug.Log(sb);
                    Debug.Break();
                }
            }
            heap = monoUsedSize;
        }
    }

    void OnGUI() {

        // Clears the shared builder, so the report is rebuilt without allocating a new one.
        text.Length = 0;

        if (DisplayFPS) {

            if (currentFps != fps) {
                fps = currentFps;
            }

            string displayMsg = string.Format("[FPS]{0:f2}s ({1:0.}/{2:0.} fps)", deltaTime, fps, Application.targetFrameRate);
            text.Append(displayMsg);
            text.Append("\n");
        }
        uint totalAllocatedMemory = UnityEngine.Profiler.GetTotalAllocatedMemory();
        uint totalReservedMemory = UnityEngine.Profiler.GetTotalReservedMemory();
        const float mb = 1024f * 1024f;

        text.Append("[TOTAL]使用中/確保済 - ");
        text.Append(string.Format("{0:f2}", totalAllocatedMemory / mb));
        text.Append("mb / ");
        text.Append(string.Format("{0:f2}", totalReservedMemory / mb));
        text.Append("mb (");
        text.Append(string.Format("{0:f1}", (1f * totalAllocatedMemory / totalReservedMemory * 100f)));
        text.Append("%)\n\n");

        uint MonoUsedHeapSize = UnityEngine.Profiler.GetMonoUsedSize();
        uint MonoHeapSize = UnityEngine.Profiler.GetMonoHeapSize();
        text.Append("[MONO]使用中/確保済 - ");
        text.Append(string.Format("{0:f2}", MonoUsedHeapSize / mb));
        text.Append("mb / ");
        text.Append(string.Format("{0:f2}", MonoHeapSize / mb));
        text.Append("mb (");
        text.Append(string.Format("{0:f2}", 1f * MonoUsedHeapSize / MonoHeapSize * 100f));
        text.Append("%)\n");

        text.Append("[MONO]これまでの最大の使用サイズ - ");
        text.Append(string.Format("{0:f2}", peakUsedHeapSize / mb));
        text.Append("mb\n");
        text.Append("[MONO]最近増えた使用中サイズ - ");
        text.Append(string.Format("{0:f2}", recentInscreaseHeapSize / mb));
        text.Append("mb\n\n");

        text.Append("[GC]総数 - ");

        text.Append(gcCount);
        text.Append("\n");

        text.Append("[GC]発動した時の使用中Mono Heap - ");
        text.Append(string.Format("{0:f2}", collectAlloc / mb));
        text.Append(" mb)\n");

        text.Append("[GC]前回からのGC発生間隔 - ");
        text.Append(string.Format("{0:f2}", lastGCDeltaTime));
        text.Append("s\n");

        text.Append("[GC]CGが発動した時に要したフレーム完了時間\n");
        text.Append(string.Format("{0:f2}", usedFrameDeltaTimeInGC));
        text.Append("s (FPS was ");
        text.Append(string.Format("{0:f2}", (1f / usedFrameDeltaTimeInGC)));
        text.Append(")");

        // The alert stays for one second of real time after the collection; later passes clear the
        // flag.
        if (happendGCFlag) {
            if (Time.realtimeSinceStartup - lastGCRealTimeSinceStartUp < 1f) {
                text.Append("\n");
                text.Append("\n");
                text.Append("[GC]GC発生!!!!!!!!!!!!!!!!!!!!!!!!!");
                text.Append("\n");
            } else {
                happendGCFlag = false;
            }
        }

        GUI.Box(bgRect, string.Empty);
        GUI.Label(statRect, text.ToString(), labelStyle);
        if (GUI.Button(buttonRect, "[GC]")) {
            // Forces a full collection and then unloads assets no longer referenced.
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }
    }
}
