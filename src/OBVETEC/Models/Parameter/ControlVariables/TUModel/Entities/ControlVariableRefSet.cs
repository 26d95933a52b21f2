using Vector.Reusable.ModelFramework;
using System.Runtime.Serialization;

namespace Vector.OBVETEC.Models.Parameter.ControlVariables.TUModel.Entities
{
    /// <summary>
    /// <see cref="ControlVariableRef"/> set class.
    /// </summary>
    [DataContract(Name = "ControlVariableRefSet")]
    public class ControlVariableRefSet : ModelObjectSetWithFactory<ControlVariableRef>
    {
        /// <summary>
        /// Only code in this assembly creates the set; the holder passed in becomes the owner of
        /// every reference added through the factory.
        /// </summary>
        internal ControlVariableRefSet(ModelObject holderModelObject)
            : base(holderModelObject)
        {

        }

        /// <summary>
        /// Gets the control variable ref by fully qualified name.
        /// </summary>
        /// <param name="guid">The fully qualified name.</param>
        /// <returns>The matching <see cref="ControlVariableRef"/>.</returns>
        public ControlVariableRef GetControlVariableRefByFullyQualifiedName(string guid)
        {
            // The parameter holds a fully qualified name despite its name; lookup goes through the
            // first string index keyed on FullyQualifiedName.
            return GetObjectByStringIndex1(@var => @var.FullyQualifiedName, guid);
        }
    }
}
