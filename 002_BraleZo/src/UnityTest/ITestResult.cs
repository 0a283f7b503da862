/// <summary>
/// Read-only view of one test's outcome: its TestResultState, message, logs, stack trace and
/// duration, its name, full name and id, and flags for executed, success and ignored.
/// </summary>
public interface ITestResult
{
    UnityTest.TestResultState ResultState {
        get;
    }

    string Message {
        get;
    }

    string Logs {
        get;
    }

    bool Executed {
        get;
    }

    string Name {
        get;
    }

    string FullName {
        get;
    }

    string Id {
        get;
    }

    bool IsSuccess {
        get;
    }

    double Duration {
        get;
    }

    string StackTrace {
        get;
    }

    bool IsIgnored {
        get;
    }
}

namespace UnityTest
{
    /// <summary>
    /// Stored in a single byte; Inconclusive is zero, so an unset state reads as Inconclusive.
    /// </summary>
    public enum TestResultState : byte
    {
        Inconclusive = 0,
        NotRunnable = 1,
        Skipped = 2,
        Ignored = 3,
        Success = 4,
        Failure = 5,
        Error = 6,
        Cancelled = 7,
    }
}
