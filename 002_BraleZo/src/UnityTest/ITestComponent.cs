/*
 * Contract a test object offers its runner: grouping, expected exceptions, timeout, ignore and
 * platform-exclusion flags, switching it on or off, and its GameObject and name; IComparable lets
 * components be sorted.
 */
using System;
using UnityEngine;

namespace UnityTest
{
    public interface ITestComponent : IComparable<ITestComponent>
    {
        bool IsTestGroup();

        ITestComponent GetTestGroup();

        bool IsExceptionExpected(string exceptionType);

        bool ShouldSucceedOnException();

        double GetTimeout();

        bool IsIgnored();

        bool ShouldSucceedOnAssertions();

        bool IsExludedOnThisPlatform();

        void EnableTest(bool enable);

        GameObject gameObject {
            get;
        }

        string Name {
            get;
        }
    }
}
