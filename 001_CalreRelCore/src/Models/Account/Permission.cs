using System;

namespace CalreRel.Core.Models.Account
{
    /// <summary>
    /// One right: a module name paired with an action. Two permissions are equal when both strings
    /// match exactly, which is how CurrentUser checks a right against the ones it holds.
    /// </summary>
    public class Permission : IEquatable<Permission>
    {
        public Permission()
        {
        }

        public Permission(string module, string action)
        {
            Module = module;
            Action = action;
        }

        public string Module { get; set; }

        public string Action { get; set; }

        public bool Equals(Permission other) =>
            other != null && string.Equals(Module, other.Module, StringComparison.Ordinal) && string.Equals(Action, other.Action, StringComparison.Ordinal);

        public override bool Equals(object obj) => Equals(obj as Permission);

        public override int GetHashCode() => ((Module ?? "") + "|" + (Action ?? "")).GetHashCode();

        public override string ToString() => Module + "." + Action;
    }
}
