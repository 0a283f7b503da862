/*
 * Notifications for a test run: its start with platform and tests, its finish with results, each
 * test's start and end, and the tests not run if interrupted.
 */
using System.Collections.Generic;

namespace UnityTest.IntegrationTestRunner
{
    public interface ITestRunnerCallback
    {
        void RunStarted(string platform, List<TestComponent> testsToRun);

        void RunFinished(List<TestResult> testResults);

        void TestStarted(TestResult test);

        void TestFinished(TestResult test);

        void TestRunInterrupted(List<ITestComponent> testsNotRun);
    }
}
