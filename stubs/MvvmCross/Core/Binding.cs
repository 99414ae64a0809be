// Stand-in for MvvmCross (not served by any registry here): the fluent binding set that pages
// create in OnViewModelSet (the app adds no Bind() calls; its bindings are in XAML), the
// non-generic IEnumerable helpers used by HvScrollGridView, and the MvvmCross.Commands namespace.
using System.Collections;

namespace MvvmCross.Binding.BindingContext
{
    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget target)
            where TTarget : class
            => new MvxFluentBindingDescriptionSet<TTarget, TSource>(target);
    }

    public class MvxFluentBindingDescriptionSet<TTarget, TSource> where TTarget : class
    {
        public MvxFluentBindingDescriptionSet(TTarget target) => Target = target;

        public TTarget Target { get; }

        /// <summary>Applies the set's bindings; the app declares none here (its bindings are XAML bindings).</summary>
        public void Apply()
        {
        }
    }
}

namespace MvvmCross.Binding.Extensions
{
    public static class MvxEnumerableExtensions
    {
        public static int Count(this IEnumerable items)
        {
            if (items == null) return 0;
            if (items is ICollection collection) return collection.Count;
            var count = 0;
            foreach (var _ in items) count++;
            return count;
        }

        /// <summary>Index of the first item equal to value, or -1.</summary>
        public static int GetPosition(this IEnumerable items, object value)
        {
            if (items == null) return -1;
            var index = 0;
            foreach (var item in items)
            {
                if (Equals(item, value)) return index;
                index++;
            }
            return -1;
        }
    }
}

namespace MvvmCross.Commands
{
    /// <summary>Placeholder so `using MvvmCross.Commands;` compiles: the app uses no MvvmCross command type.</summary>
    public static class MvxCommandsNamespace
    {
    }
}
