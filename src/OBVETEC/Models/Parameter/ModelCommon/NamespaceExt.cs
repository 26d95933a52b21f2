using System.Text;
using System.Diagnostics.CodeAnalysis;

namespace Vector.OBVETEC.Models.Parameter.ModelCommon
{
    [SuppressMessage( "Microsoft.Design", "CA1020:AvoidNamespacesWithFewTypes" )]
    public static class NamespaceExt
    {
        internal static string sNamespaceSeparator = "::";
        internal static string sStructSeparator = ".";

        /// <summary>
        /// Creates a string which contains the fully qualified name of the given object.
        /// Concatenates the names of all the object's parents to create the string.
        /// </summary>
        ///
        /// <param name="ns">The element whose name will be concatenated and returned
        /// (including names from its parents).</param>
        ///
        /// <param name="separator">The separator of the object name and its parents.</param>
        ///
        /// <returns>A string which contains the names together with the separator of the given
        /// object and all its parents.</returns>
        public static string GetFullyQualifiedName(this INamespace ns, string separator)
        {
            var stb = new StringBuilder();
            // The start object is passed along so that no separator is appended after the last
            // name: with A and B, A's child "C" becomes "A::B::C".
            AddParentNamespaceNames(ns, stb, separator, ns);
            return stb.ToString();
        }

        #region private helpers

        private static void AddParentNamespaceNames(INamespace ns, StringBuilder stb, string separator, INamespace startLevel)
        {
            if (ns.ParentNamespace != null)
            {
                AddParentNamespaceNames(ns.ParentNamespace, stb, separator, startLevel);
            }

            stb.Append(ns.Name);

            // the startlevel reference ist just a fallback for inner cleanups.
            // its not mentioned in the external documentation
            if (startLevel != ns)
            {
                // Every ancestor gets a trailing separator, and only the starting object itself is
                // left without one.
                stb.Append(separator);
            }
        }

        internal static string GenerateFullyQualifiedName(INamespace objectNamespace, string objectName)
        {
            var fullyQualifiedName = string.Empty;

            if (objectNamespace != null)
            {
                fullyQualifiedName = objectNamespace.FullyQualifiedName;
            }

            // A null namespace and one whose qualified name is empty both give the bare object
            // name, with no leading "::".
            if (!string.IsNullOrEmpty(fullyQualifiedName))
            {
                fullyQualifiedName += sNamespaceSeparator;
            }

            fullyQualifiedName += objectName;
            return fullyQualifiedName;
        }

        internal static string GenerateFullyQualifiedName(INamespace objectNamespace, string parentName, string objectName)
        {
            var fullyQualifiedName = string.Empty;

            if (objectNamespace != null)
            {
                fullyQualifiedName = objectNamespace.FullyQualifiedName;
            }

            if (!string.IsNullOrEmpty(fullyQualifiedName))
            {
                fullyQualifiedName += sNamespaceSeparator;
            }

            fullyQualifiedName += parentName;
            // The struct separator is always added, so an empty parentName still leaves a leading
            // ".", as in "ns::.x".
            fullyQualifiedName += sStructSeparator;
            fullyQualifiedName += objectName;

            return fullyQualifiedName;
        }

        #endregion
    }
}
