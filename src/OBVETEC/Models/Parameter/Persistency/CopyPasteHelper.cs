/*
 * Every public overload follows the same steps. It makes a fresh ParameterModel with one storage
 * group and takes over the source group's name and visibility when there is a group. It then
 * rebuilds a section of the matching kind, copies content into it and serializes the model.
 * CreateCopyOfSection picks the section kind and brings selectors along for multi-record scalar
 * sections, while CopySection2Section and the CopyParameter2Section overloads move parameters
 * through the factory's copy methods. Unsupported parameter types and parameters without a parent
 * section give null.
 */
using System;
using System.Linq;
using Vector.OBVETEC.Models.Parameter.Entities;

namespace Vector.OBVETEC.Models.Parameter.Persistency
{
    /// <summary>
    /// Builds a temporary one-group ParameterModel from the selection and returns its parameter-file
    /// text for the clipboard. Null input gives null.
    /// </summary>
    public static class CopyPasteHelper
    {
        /// <summary>
        /// The whole group is copied: its name, its visibility and every section in order.
        /// </summary>
        public static string GetStringRepresentation(ParameterGroup group)
        {
            if (group == null)
            {
                return null;
            }

            // The model exists only within this call, to be serialized.
            ParameterModel model = new ParameterModel();
            model.CreateParameterDB();
            ParameterGroup storageGroup = ModelObjectFactory.CreateGroup(model.ParameterDB, -1);
            storageGroup.Name = group.Name;
            storageGroup.Visible = group.Visible;

            CopyGroup2Group(storageGroup, group);

            ModelWriter writer = new ModelWriter(model);
            return writer.WriteToString();
        }

        public static string GetStringRepresentation(ParameterFileSection section)
        {
            if (section == null)
            {
                return null;
            }

            ParameterModel model = new ParameterModel();
            model.CreateParameterDB();
            ParameterGroup storageGroup = ModelObjectFactory.CreateGroup(model.ParameterDB, -1);
            // A section without a group still gets a storage group, only without the source's name
            // and visibility.
            if (section.ParameterGroup != null)
            {
                storageGroup.Name = section.ParameterGroup.Name;
                storageGroup.Visible = section.ParameterGroup.Visible;
            }

            // The section is created first, with copied selectors when it is multi-record, and
            // filled afterwards.
            ParameterFileSection storageSection = CreateCopyOfSection(storageGroup, section);

            CopySection2Section(storageSection, section);

            ModelWriter writer = new ModelWriter(model);
            return writer.WriteToString();
        }

        public static string GetStringRepresentation(IParameterList parameter)
        {
            if (parameter == null)
            {
                return null;
            }
            
            ParameterModel model = new ParameterModel();
            model.CreateParameterDB();
            ParameterGroup storageGroup = ModelObjectFactory.CreateGroup(model.ParameterDB, -1);

            // Types are compared exactly, so a subclass of any of the four types falls through to
            // the last branch and gives null.
            Type type = parameter.GetType();

            if (type == typeof(Entities.Parameter))
            {
                var p = parameter as Entities.Parameter;
                // A parameter outside any section is not copied, because its section decides the
                // kind of storage section.
                if (p == null || p.ParentSection == null)
                {
                    return null;
                }

                if (p.ParentSection.ParameterGroup != null)
                {
                    storageGroup.Name = p.ParentSection.ParameterGroup.Name;
                    storageGroup.Visible = p.ParentSection.ParameterGroup.Visible;
                }

                // The storage section takes its kind, multi-record flag and selectors from the
                // parameter's own section, but only this one parameter is copied into it.
                ScalarParameterFileSection storageSection = CreateCopyOfSection(storageGroup, p.ParentSection) as ScalarParameterFileSection;

                CopyParameter2Section(storageSection, p);
            }
            else if (type == typeof(ParameterList))
            {
                var pl = parameter as ParameterList;
                if (pl == null || pl.ParentSection == null)
                {
                    return null;
                }

                if (pl.ParentSection.ParameterGroup != null)
                {
                    storageGroup.Name = pl.ParentSection.ParameterGroup.Name;
                    storageGroup.Visible = pl.ParentSection.ParameterGroup.Visible;
                }

                ScalarListParameterFileSection storageSection = CreateCopyOfSection(storageGroup, pl.ParentSection) as ScalarListParameterFileSection;

                CopyParameter2Section(storageSection, pl);
            }
            else if (type == typeof(ParameterStruct))
            {
                // The struct and struct-list branches repeat the pattern; their storage sections
                // are always single-record and get no selectors.
                var pt = parameter as ParameterStruct;
                if (pt == null || pt.ParentSection == null)
                {
                    return null;
                }

                if (pt.ParentSection.ParameterGroup != null)
                {
                    storageGroup.Name = pt.ParentSection.ParameterGroup.Name;
                    storageGroup.Visible = pt.ParentSection.ParameterGroup.Visible;
                }

                StructParameterFileSection storageSection = CreateCopyOfSection(storageGroup, pt.ParentSection) as StructParameterFileSection;

                CopyParameter2Section(storageSection, pt);
            }
            else if (type == typeof(ParameterStructList))
            {
                var plt = parameter as ParameterStructList;
                if (plt == null || plt.ParentSection == null)
                {
                    return null;
                }

                if (plt.ParentSection.ParameterGroup != null)
                {
                    storageGroup.Name = plt.ParentSection.ParameterGroup.Name;
                    storageGroup.Visible = plt.ParentSection.ParameterGroup.Visible;
                }

                StructListParameterFileSection storageSection = CreateCopyOfSection(storageGroup, plt.ParentSection) as StructListParameterFileSection;

                CopyParameter2Section(storageSection, plt);
            }
            else
            {
                // Any other IParameterList implementation is not copied.
                return null;
            }

            ModelWriter writer = new ModelWriter(model);
            return writer.WriteToString();
        }


        private static void CopySelectors(SelectorSet copyFrom, ParameterFileSection section)
        {
            // Without a selector set nothing is copied, not even the selector type.
            if (copyFrom == null)
            {
                return;
            }

            // Copy all new selectors first
            foreach (Selector selector in copyFrom)
            {
                if (selector == null)
                {
                    continue;
                }

                // Each non-null source selector gets a fresh selector in the target section, which
                // the source's CopyTo then fills; null entries are skipped.
                Selector newSelector = section.Selectors.CreateAndAdd();
                selector.CopyTo(newSelector);
            }

            // Copy settings of the selector set
            Selector fSelector = copyFrom.FirstOrDefault();
            // Section-level settings are read from the first selector's parent section, so an
            // empty set copies neither the selector type nor a default selector.
            if (fSelector != null && fSelector.ParentSection != null)
            {
                section.SelectorType = fSelector.ParentSection.SelectorType;

                if (fSelector.ParentSection.DefaultSelector != null)
                {
                    // When the default selector depends on a control variable, the copy is
                    // checked. If it came back without a dependency, one is built in the target
                    // database with the source's name and, when the source has one, a new
                    // namespace filled by CopyTo.
                    if (fSelector.ParentSection.DefaultSelector.CtrlVarDependency != null)
                    {
                        ModelObjectFactory.CreateDefaultSelectorAsCopy(section, fSelector.ParentSection.DefaultSelector);
                        if (section.DefaultSelector.CtrlVarDependency == null)
                        {
                            section.DefaultSelector.CtrlVarDependency = ModelObjectFactory.CreateControlVariable(section.ParameterDB);
                            section.DefaultSelector.CtrlVarDependency.Name = fSelector.ParentSection.DefaultSelector.CtrlVarDependency.Name;
                            if (null != fSelector.ParentSection.DefaultSelector.CtrlVarDependency.Namespace)
                            {
                                Namespace ns = ModelObjectFactory.CreateNamespace(section.ParameterDB);
                                fSelector.ParentSection.DefaultSelector.CtrlVarDependency.Namespace.CopyTo(ns);

                                section.DefaultSelector.CtrlVarDependency.Namespace = ns;
                            }
                        }
                    }
                    else
                    {
                        // A default selector without a dependency is copied with no further check.
                        ModelObjectFactory.CreateDefaultSelectorAsCopy(section, fSelector.ParentSection.DefaultSelector);
                    }
                }
            }
        }

        private static void CopyGroup2Group(ParameterGroup targetGroup, ParameterGroup sourceGroup)
        {
            // Sections are recreated in source order, and each target is built before its content
            // is copied.
            foreach (ParameterFileSection pfs in sourceGroup.ParameterFileSections)
            {
                ParameterFileSection newPfs = CreateCopyOfSection(targetGroup, pfs);

                CopySection2Section(newPfs, pfs);
            }
        }

        private static ParameterFileSection CreateCopyOfSection(ParameterGroup parent, ParameterFileSection source)
        {
            // Scalar and scalar-list sections keep the source's multi-record flag and, when
            // multi-record, get copies of its selectors.
            var sourceScalar = source as ScalarParameterFileSection;
            ParameterFileSection ret = null;
            if (sourceScalar != null)
            {
                ret = ModelObjectFactory.CreateScalarParameterFileSection(parent, source.IsMultiRecord, -1);
            }

            var sourceList = source as ScalarListParameterFileSection;
            if (sourceList != null)
            {
                ret = ModelObjectFactory.CreateScalarListParameterFileSection(parent, source.IsMultiRecord, -1);
            }

            if (ret != null)
            {
                if (ret.IsMultiRecord)
                {
                    CopySelectors(source.Selectors, ret);
                }

                return ret;
            }


            // Struct and struct-list sections are always created single-record and without
            // selectors.
            var sourceStruct = source as StructParameterFileSection;
            if (sourceStruct != null)
            {
                return ModelObjectFactory.CreateStructParameterFileSection(parent, false, -1);
            }

            var sourceStructList = source as StructListParameterFileSection;
            if (sourceStructList != null)
            {
                return ModelObjectFactory.CreateStructListParameterFileSection(parent, false, -1);
            }

            // Any other section kind gives null.
            return null;
        }

        private static void CopySection2Section(ParameterFileSection targetSection, ParameterFileSection sourceSection)
        {
            // Content is copied only between sections with the same runtime type and multi-record
            // flag; a mismatch leaves the target empty.
            if (targetSection.GetType() != sourceSection.GetType() || targetSection.IsMultiRecord != sourceSection.IsMultiRecord)
            {
                return;
            }

            var sourceScalarFileSection = sourceSection as ScalarParameterFileSection;
            if (sourceScalarFileSection != null)
            {
                foreach (Entities.Parameter parameter in sourceScalarFileSection.Parameters)
                {
                    // The as-cast fixes the static type of the first argument, which selects the
                    // matching CopyParameter2Section overload.
                    CopyParameter2Section(targetSection as ScalarParameterFileSection, parameter);
                }

                return;
            }

            var sourceScalarListFileSection = sourceSection as ScalarListParameterFileSection;
            if (sourceScalarListFileSection != null)
            {
                foreach (ParameterList parameterList in sourceScalarListFileSection.ParameterLists)
                {
                    CopyParameter2Section(targetSection as ScalarListParameterFileSection, parameterList);
                }
                return;
            }

            var sourceStructFileSection = sourceSection as StructParameterFileSection;
            if (sourceStructFileSection != null)
            {
                // Only the first struct is copied. An empty section copies out empty.
                ParameterStruct parameterStruct = sourceStructFileSection.ParameterStruct.FirstOrDefault();
                if (parameterStruct != null)
                {
                    CopyParameter2Section(targetSection as StructParameterFileSection, parameterStruct);
                }
                return;
            }

            var sourceStructListFileSection = sourceSection as StructListParameterFileSection;
            if (sourceStructListFileSection != null)
            {
                // As with structs, only the first struct list is copied.
                ParameterStructList parameterStructList = sourceStructListFileSection.ParameterStructList.FirstOrDefault();
                if (parameterStructList != null)
                {
                    CopyParameter2Section(targetSection as StructListParameterFileSection, parameterStructList);
                }
            }
        }

        private static void CopyParameter2Section(ScalarParameterFileSection section, Entities.Parameter parameter)
        {
            // The copy is made through the factory inside the given section, and its Namespace is
            // then set from the source parameter. The three overloads below do the same for lists,
            // structs and struct lists.
            Entities.Parameter newParameter = ModelObjectFactory.CreateParameterAsCopy(section, parameter);
            newParameter.Namespace = parameter.Namespace;
        }

        private static void CopyParameter2Section(ScalarListParameterFileSection section, ParameterList parameter)
        {
            ParameterList newParameter = ModelObjectFactory.CreateParameterAsCopy(section, parameter);
            newParameter.Namespace = parameter.Namespace;
        }

        private static void CopyParameter2Section(StructParameterFileSection section, ParameterStruct parameter)
        {
            ParameterStruct newParameter = ModelObjectFactory.CreateParameterAsCopy(section, parameter);
            newParameter.Namespace = parameter.Namespace;
        }

        private static void CopyParameter2Section(StructListParameterFileSection section, ParameterStructList parameter)
        {
            ParameterStructList newParameter = ModelObjectFactory.CreateParameterAsCopy(section, parameter);
            newParameter.Namespace = parameter.Namespace;
        }
    }
}
