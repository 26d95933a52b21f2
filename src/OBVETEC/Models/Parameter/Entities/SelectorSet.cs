using Vector.Reusable.ModelFramework;

namespace Vector.OBVETEC.Models.Parameter.Entities
{
    /// <summary>
    /// represents Selector-objects from ParameterFileSection entity
    /// </summary>
    public class SelectorSet : ModelObjectSetWithFactory<Selector>
    {
        #region c'tor

        internal SelectorSet(ModelObject holderModelObject)
            : base(holderModelObject)
        { }

        #endregion

        /// <summary>
        /// returns a Selector from Set by its ValueAsString
        /// </summary>
        /// <returns>Selector</returns>
        public Selector GetSelectorByValueAsString(string valueAsString)
        {
            // The lookup matches on the display string, which for hex input is the normalized text
            // and not what the user typed.
            return GetObjectByStringIndex1((Selector sel) => sel.ValueAsString, valueAsString);
        }
    }
}
