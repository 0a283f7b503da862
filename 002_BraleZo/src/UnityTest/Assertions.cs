/*
 * Evaluates AssertionComponent checks. The overloads gather components from the whole scene, from
 * one component or from one GameObject, and all of them funnel into the array version. That
 * version does nothing outside debug builds. For each component it counts the check, and when
 * Compare returns false it marks the component as failed and calls its action's Fail.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityTest
{
    public static class Assertions
    {
        public static void CheckAssertions()
        {
            var assertions = Object.FindObjectsOfType(typeof(AssertionComponent)) as AssertionComponent[];
            CheckAssertions(assertions);
        }


        public static void CheckAssertions(AssertionComponent assertion)
        {
            CheckAssertions(new[] { assertion });
        }

        public static void CheckAssertions(GameObject gameObject)
        {
            CheckAssertions(gameObject.GetComponents<AssertionComponent>());
        }

        public static void CheckAssertions(AssertionComponent[] assertions)
        {
            if (!Debug.isDebugBuild) return;
            foreach (var assertionComponent in assertions)
            {
                assertionComponent.checksPerformed++;
                var ret = assertionComponent.Action.Compare();
                if (!ret)
                {
                    assertionComponent.hasFailed = true;
                    assertionComponent.Action.Fail(assertionComponent);
                }
            }
        }
    }
}
