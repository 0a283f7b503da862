using SimpleJSON;

namespace BraleZo.ReversiD.Models
{
    /// <summary>
    /// Defines the <see cref="ImmutableBeforeAfterModel&lt;T&gt;" />.
    /// </summary>
    /// <typeparam name="T">.</typeparam>
    public class ImmutableBeforeAfterModel<T> : AppModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImmutableBeforeAfterModel{T}"/> class.
        /// </summary>
        /// <param name="before">The before<see cref="T"/>.</param>
        /// <param name="after">The after<see cref="T"/>.</param>
        public ImmutableBeforeAfterModel(T before, T after)
        {
            Before = before;
            After = after;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImmutableBeforeAfterModel{T}"/> class.
        /// </summary>
        /// <param name="node">The node<see cref="JSONNode"/>.</param>
        /// <param name="keyPrefix">The keyPrefix<see cref="string"/>.</param>
        /// <param name="defaultValue">The defaultValue<see cref="T"/>.</param>
        public ImmutableBeforeAfterModel(JSONNode node, string keyPrefix, T defaultValue)
        {
            // Reads "<prefix>_before" and "<prefix>_after". For prefix "gold" that is
            // "gold_before" and "gold_after". Either key falls back to defaultValue on its own.
            Before = ParseJSONValue<T>(node, keyPrefix + "_before", defaultValue);
            After = ParseJSONValue<T>(node, keyPrefix + "_after", defaultValue);
        }

        /// <summary>
        /// Gets the Before.
        /// </summary>
        public T Before { get; private set; }

        /// <summary>
        /// Gets the After.
        /// </summary>
        public T After { get; private set; }

        /// <summary>
        /// The ToString.
        /// </summary>
        /// <returns>The <see cref="string"/>.</returns>
        public override string ToString()
        {
            return string.Format("[ImmutableBeforeAfterModel: Before={0}, After={1}]", Before, After);
        }
    }
}
