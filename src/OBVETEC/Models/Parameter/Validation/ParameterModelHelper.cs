/*
 * Flattens a parameter database into a map from entity name to validation entity, and loads such a
 * database from a file. GetParametersFromModel walks every group and every file section of the
 * model and merges the per-section maps built by GetParametersFromSection. That method uses the
 * section's declared ParameterType to pick the concrete section class and its collection of named
 * entities. LoadParameterModel returns null both for a missing file and for a failed read, so
 * callers must check the result. GetFullyQualifiedNamespaces reduces any set of entities to the
 * distinct names of their namespaces.
 */
using System.Collections.Generic;
using Vector.Reusable.ModelFramework;
using Vector.OBVETEC.Models.Parameter;
using System.IO;
using Vector.OBVETEC.Models.Parameter.Persistency;

namespace Vector.OBVETEC.Models.Parameter.Validation
{
    public static class ParameterModelHelper
    {
        /// <summary>
        /// Returns a MultiMap of all parameters and their parameter list/struct lists/...
        /// </summary>
        public static MultiMap<string, IValidationEntity> GetParametersFromSection(OBVETEC.Models.Parameter.Entities.ParameterFileSection section)
        {
            MultiMap<string, IValidationEntity> entitiesByName = new MultiMap<string, IValidationEntity>();
            // A null section yields an empty map rather than an exception, so the caller can merge
            // the result without checking it.
            if (section == null)
                return entitiesByName;

            // The declared type decides the cast; if the instance is not the matching subclass,
            // the `as` cast gives null and the section adds nothing. A ParameterType outside these
            // four cases also returns the empty map.
            switch (section.ParameterType)
            {
                case Entities.EnumParameterType.List:
                    Entities.ScalarListParameterFileSection listSection = section as Entities.ScalarListParameterFileSection;
                    if (listSection == null)
                        break;

                    foreach (Entities.ParameterList paramList in listSection.ParameterLists)
                        entitiesByName.Add(paramList.Name, paramList);

                    break;

                case Entities.EnumParameterType.Scalar:
                    Entities.ScalarParameterFileSection scalarSection = section as Entities.ScalarParameterFileSection;

                    if (scalarSection == null)
                        break;

                    foreach (Entities.Parameter parameter in scalarSection.Parameters)
                        entitiesByName.Add(parameter.Name, parameter);

                    break;

                case Entities.EnumParameterType.Set:
                    Entities.StructParameterFileSection structSection = section as Entities.StructParameterFileSection;
                    if (structSection == null)
                        break;
                    foreach (Entities.ParameterStruct parameterStruct in structSection.ParameterStruct)
                        entitiesByName.Add(parameterStruct.Name, parameterStruct);

                    break;

                case Entities.EnumParameterType.SetList:
                    Entities.StructListParameterFileSection structListSection = section as Entities.StructListParameterFileSection;
                    if (structListSection == null)
                        break;

                    foreach (Entities.ParameterStructList parameterStructList in structListSection.ParameterStructList)
                        entitiesByName.Add(parameterStructList.Name, parameterStructList);

                    break;
            }

            return entitiesByName;
        }

        /// <summary>
        /// Returns a MultiMap of all parameters and their parameter list/struct lists/...
        /// </summary>
        public static MultiMap<string, IValidationEntity> GetParametersFromModel(ParameterModel model)
        {
            MultiMap<string, IValidationEntity> entitiesByName = new MultiMap<string, IValidationEntity>();
            // model and its ParameterDB are dereferenced directly, so a null model throws a
            // NullReferenceException here.
            foreach (Entities.ParameterGroup modelGroup in model.ParameterDB.ParameterGroups)
            {
                foreach (Entities.ParameterFileSection modelSection in modelGroup.ParameterFileSections)
                    entitiesByName.AddRange(GetParametersFromSection(modelSection));
            }

            return entitiesByName;
        }

        public static ParameterModel LoadParameterModel(string fullFilePath)
        {
            // A missing path returns null before any model or reader is created.
            if (!File.Exists(fullFilePath))
                return null;

            ParameterModel model = new ParameterModel();
            ModelReader reader = new ModelReader(model);

            // The model is returned only when the reader reports success; otherwise the partly
            // filled instance is dropped and null is returned.
            if (reader.LoadParameterDB(fullFilePath))
                return model;
            return null;
        }

        public static HashSet<string> GetFullyQualifiedNamespaces(IEnumerable<IValidationEntity> entities)
        {
            HashSet<string> fullyQualifiedNamespaces = new HashSet<string>();

            foreach (IValidationEntity entity in entities)
            {
                // Entities without a namespace are skipped, and the HashSet collapses repeats, so
                // three entities spread over two namespaces give two names.
                ModelCommon.INamespace missingNamespace = entity.Namespace;
                if (missingNamespace != null)
                    fullyQualifiedNamespaces.Add(missingNamespace.FullyQualifiedName);
            }

            return fullyQualifiedNamespaces;
        }
    }
}
