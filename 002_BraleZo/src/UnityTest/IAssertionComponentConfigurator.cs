/*
 * Write-only settings for an AssertionComponent's frame-based and time-based checks, namely when
 * each starts, how often it repeats and whether it repeats, plus a getter for the component being
 * set up.
 */
using UnityEngine;

namespace UnityTest
{
    public interface IAssertionComponentConfigurator
    {
        int UpdateCheckStartOnFrame {
            set;
        }

        int UpdateCheckRepeatFrequency {
            set;
        }

        bool UpdateCheckRepeat {
            set;
        }

        float TimeCheckStartAfter {
            set;
        }

        float TimeCheckRepeatFrequency {
            set;
        }

        bool TimeCheckRepeat {
            set;
        }

        AssertionComponent Component {
            get;
        }
    }
}
