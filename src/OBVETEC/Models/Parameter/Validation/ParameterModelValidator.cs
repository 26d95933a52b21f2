using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.CodeDom.Compiler;

using Vector.Reusable.ModelFramework;
using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities;
using Vector.OBVETEC.Models.Parameter.Entities;
using Vector.OBVETEC.Models.Parameter.Reusables;
using Vector.OBVETEC.Models.Parameter.ModelCommon;

namespace Vector.OBVETEC.Models.Parameter.Validation
{
    /// <summary>
    /// Static helper class used to validate a model.
    /// </summary>
    public static class ParameterModelValidator
    {
        #region static members

        /// <summary>
        /// This one shared provider is used only for identifier checks.
        /// </summary>
        private static readonly CodeDomProvider sCodeDomProvider = CodeDomProvider.CreateProvider("CSharp");

        #endregion

        /// <summary>
        /// In it's name space, C# identifiers are limited to named which start with any character or underscore and 
        /// afterwards have any characters, digit or underscore.
        /// The @ symbol is used as first character of an identifier to prevent using keywords.
        /// We won't allow the @ in an identifier but disallow the complete list of keyword and built in types.
        /// </summary>
        private const string cNamePattern = @"^([A-Za-z_][A-Za-z0-9_]*)$";

        /// <summary>
        /// Returns a new instance of <see cref="IModelValidationResultCollector"/>.
        /// </summary>
        /// <returns>A new instance of <see cref="IModelValidationResultCollector"/>.</returns>
        public static IModelValidationResultCollector ModelValidationResultCollector
        {   
            // A new collector is returned on every access, so results are never shared between
            // callers unless a caller keeps the instance.
            get { return new ModelValidationResultCollector(); }
        }

        /// <summary>
        /// Validates the given model in the given context.
        /// </summary>
        /// <param name="resultCollector">The result collector that is used to create entries.</param>
        /// <param name="validatedModel">The model to be validated.</param>
        /// <param name="parametersInContext">The parameters to be used as context.</param>
        /// <param name="symbolValidator">Validator to validate symbols against the related project data.</param>
        /// <returns>
        /// true if the given model is valid in the given context, otherwise false.
        /// </returns>
        public static bool ValidateModel(IModelValidationResultCollector resultCollector, ParameterModel validatedModel, 
                                         MultiMap<String, IValidationEntity> parametersInContext, ISymbolValidator symbolValidator, 
                                         IEnumerable<ControlVariable> controlVars = null)
        {
            Dictionary<ParameterFileSection, MultiMap<string, IValidationEntity>> dicValidatedParameters2Section =
                                            new Dictionary<ParameterFileSection, MultiMap<string, IValidationEntity>>();

            foreach (ParameterGroup group in validatedModel.ParameterDB.ParameterGroups)
            {
                foreach(ParameterFileSection sec in group.ParameterFileSections)
                {
                    // Add throws if the same section object appears twice across the groups.
                    dicValidatedParameters2Section.Add(sec, ParameterModelHelper.GetParametersFromSection(sec));
                }
            }


            return ValidateParameters(resultCollector, dicValidatedParameters2Section, parametersInContext, controlVars, symbolValidator);
        }

        /// <summary>
        /// Validates the given model in the context of the given other models.
        /// </summary>
        /// <param name="resultCollector">The result collector that is used to create entries.</param>
        /// <param name="validatedModel">The model to be validated.</param>
        /// <param name="modelsInContext">The models that form the context.</param>
        /// <param name="symbolValidator">The validator that is used to check if a symbol is valid.</param>
        /// <returns>
        /// true if the given model is valid in the context of the given other model; otherwise false.
        /// </returns>
        public static bool ValidateModel(IModelValidationResultCollector resultCollector, ParameterModel validatedModel, IEnumerable<ParameterModel> modelsInContext, ISymbolValidator symbolValidator, 
                                         IEnumerable<ControlVariable> controlVars = null)
        {
            MultiMap<string, IValidationEntity> validatedParameters = new MultiMap<string, IValidationEntity>();

            // Parameters from the model being validated are included in the context, so duplicates
            // inside the file are found. A match against the parameter itself is skipped later by
            // reference comparison.
            validatedParameters.AddRange(ParameterModelHelper.GetParametersFromModel(validatedModel));
            foreach (ParameterModel model in modelsInContext)
            {
                validatedParameters.AddRange(ParameterModelHelper.GetParametersFromModel(model));
            }
            return ValidateModel(resultCollector, validatedModel, validatedParameters, symbolValidator, controlVars);
        }

        /// <summary>
        /// Validates the given model given by the path and the given context of parameter file paths.
        /// The parameters comming from the given model are the parameters to be validated. 
        /// </summary>
        /// <param name="resultCollector">The result collector that is used to create entries.</param>
        /// <param name="parameterFilePath">The path to the model to be validated.</param>
        /// <param name="parameterFilesInContext">The collection of paths that form the context.</param>
        /// <param name="symbolValidator">The validator that is used to check if a symbol is valid.</param>
        /// <returns>
        /// true if the given model is valid in the context of the given other model; otherwise false.
        /// </returns>
        public static bool ValidateModel(IModelValidationResultCollector resultCollector, string parameterFilePath,
                                         IEnumerable<string> parameterFilesInContext, ISymbolValidator symbolValidator, 
                                         IEnumerable<ControlVariable> controlVars = null)
        {
            // Without a collector no result can be recorded, so false is returned without
            // reporting anything.
            if (resultCollector == null)
            {
                return false;
            }

            ParameterModel model = ParameterModelHelper.LoadParameterModel(parameterFilePath);
            if (model == null)
            {
                resultCollector.Results.Add(new ModelValidationResult(0, string.Format(CultureInfo.CurrentCulture, Resources.ErrorCannotLoadFile, parameterFilePath),
                                                                      new ParameterModelPosition { PositionType = EnumPositionType.InvalidFile}, ValidationResultDepth.Strong));
                return false;
            }


            List<ParameterModel> modelsInContext = new List<ParameterModel>();
            foreach (string modelPath in parameterFilesInContext)
            {
                // The file under validation is skipped, compared case-insensitively, so its
                // parameters are not loaded twice. Context files that fail to load are silently
                // ignored.
                if (!modelPath.Equals(parameterFilePath, StringComparison.OrdinalIgnoreCase))
                {
                    ParameterModel iterationContextModel = ParameterModelHelper.LoadParameterModel(modelPath);
                    if (iterationContextModel != null)
                    {
                        modelsInContext.Add(iterationContextModel);
                    }
                }
            }
            return ValidateModel(resultCollector, model, modelsInContext, symbolValidator, controlVars);
        }

        /// <summary>
        /// Validates the given parameters in the given context.
        /// </summary>
        /// <param name="resultCollector">The result collector that is used to create entries.</param>
        /// <param name="dicValidatedParameters2Section">The parameters that corresponding to get sections</param>
        /// <param name="parametersInContext">The parameters to be used as context.</param>
        /// <param name="controlVars">Control variables.</param>
        /// <param name="symbolValidator">Validator to validate symbols against the related project data.</param>
        /// <returns>
        /// true if the given parameters are valid in the given context, otherwise false.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static bool ValidateParameters(IModelValidationResultCollector resultCollector, IEnumerable<KeyValuePair<ParameterFileSection, MultiMap<string, IValidationEntity>>> dicValidatedParameters2Section, 
                                              MultiMap<string, IValidationEntity> parametersInContext, IEnumerable<ControlVariable> controlVars, ISymbolValidator symbolValidator)
        {
            // The list is materialized once so that each section does not re-enumerate the input.
            List<ControlVariable> controlVarList = (controlVars != null) ? controlVars.ToList() : null;

            foreach (KeyValuePair<ParameterFileSection, MultiMap<string, IValidationEntity>> dicValuePair in dicValidatedParameters2Section)
            {
                //---- Validate selectors
                //
                ValidateSelectors(resultCollector, dicValuePair.Key, controlVarList);

                foreach (IParameterList plist in dicValuePair.Value.Values.OfType<IParameterList>())
                {
                    ValidateIParameterList(resultCollector, plist, parametersInContext, symbolValidator);
                }
            }

            // Results whose ValidationErrorClass is 1 or lower count as errors; class 2 (warnings)
            // and class 3 (hints) never make validation fail. The count covers every result in the
            // collector, including entries added before this call, so a collector reused across
            // files fails every later file after the first error.
            return resultCollector.Results.Count(res => (res.ValidationErrorClass <= 1)) == 0;
        }


        /// <summary>
        /// Verify that the given signal (with dependencies) has been defined
        /// </summary>
        /// <param name="resultCollector">result collector</param>
        /// <param name="parameter">signal</param>
        /// <returns>true if signal has been defined</returns>
        private static bool ValidNoValuesSet(IModelValidationResultCollector resultCollector, IParameterList parameter, 
                                      bool isSubParameter)
        {
            ParameterFileSection section = null;
            
            // Parameters that are not model objects, and plain ParameterList instances, are exempt
            // from the value-presence check.
            DataModelObject parObj = parameter as DataModelObject;
            if (parObj == null)
            {
                return true;
            }

            if (parObj is ParameterList)
            {
                return true;
            }
            
            ParameterModelPosition position = new ParameterModelPosition { Parameter = new IndexUniqueKey(parObj.IndexInMasterContainer, parObj.UniqueKey), PositionType = EnumPositionType.ValueNotSet, Value = null, ValueDependency = null};
            
            if (isSubParameter)
            {
                DataModelObject parent = parObj.LogicalParent as DataModelObject;
                if (parent != null)
                {
                    // For a sub-parameter, Parameter holds the enclosing struct and SubParameter
                    // holds the member. The section is taken from the struct's parent, since the
                    // member sits one level deeper.
                    position.SubParameter = new IndexUniqueKey(position.Parameter);
                    position.Parameter = new IndexUniqueKey(parent.IndexInMasterContainer, parent.UniqueKey);
                    section = parent.LogicalParent as ParameterFileSection;
                }
            }
            else
            {
                section = parObj.LogicalParent as ParameterFileSection;
            }

            AddSectionAndGroupInfo(parObj, position, isSubParameter);

            if (section == null)
            {
                return true;
            }

            // is record based
            // Note: also datablocks are part of section.ParameterList!!!!
            if(!section.IsMultiRecord && parameter.GetParameterValueListDependencies.Count == 0)
            {
                resultCollector.SetError(1, Resources.ErrorValueExpected, position, ValidationResultDepth.Strong);
                return false;
            }


            // no selectors => no values
            if (section.Selectors == null)
            {
                return true;
            }


            // There is already a value immediately following the section
            if (parameter.GetParameterValueListDependencies.Count >= section.Selectors.Count)
            {
                return true;
            }

            bool bNotEnough = false;

            foreach(Selector selector in section.Selectors)
            {
                // Each selector with no dependency gets its own error. position is reused, so its
                // ValueDependency ends up pointing at the last missing selector, but each error is
                // stored with its own copy.
                if(!parameter.GetParameterValueListDependencies.Any(dep => dep.Selector == selector))
                {
                    //
                    //not every selector is present but at least one
                    //
                    position.ValueDependency = new IndexUniqueKey(selector.IndexInMasterContainer, selector.UniqueKey);
                    resultCollector.SetError(1, Resources.ErrorValueExpected, position, ValidationResultDepth.Strong);
                    bNotEnough = true;
                }
            }


            return !bNotEnough;
        }

        /// <summary>
        /// Validates the given parameter list.
        /// </summary>
        /// <param name="resultCollector">The result collector that is used to create entries.</param>
        /// <param name="parameter">The parameter to be checked.</param>
        /// <param name="parametersInContext">The parameters to be used as context.</param>
        /// <param name="symbolValidator">Validator to validate symbols against related project data.</param>
        /// <param name="isSubParameter">Specifies if this is a sub parameter of a struct or struct list</param>
        /// <returns>
        /// true if the given parameter is valid in the given context, otherwise false.
        /// </returns>
        private static bool ValidateIParameterList(IModelValidationResultCollector resultCollector, IParameterList parameter, 
                                                   MultiMap<string, IValidationEntity> parametersInContext, ISymbolValidator symbolValidator, 
                                                   bool isSubParameter = false)
        {
            if (parameter == null)
            {
                return true;
            }
            
            // Collect all namespaces from validated entities for checking for namespace name collisions 
            HashSet<string> namespaces = ParameterModelHelper.GetFullyQualifiedNamespaces(parametersInContext.Values);

            // Validate name and namespace
            //
            String ns = parameter.Namespace != null ? parameter.Namespace.FullyQualifiedName : String.Empty;
            bool isValid = ValidateNameAndUniqueness(resultCollector, parameter, parameter.Name, ns,
                                                     parametersInContext, isSubParameter, namespaces);

            if (parameter.ValueType == EnumParameterValueType.Integer)
            {
                IParameterValueContainer pValueContainer = parameter as IParameterValueContainer;
                // Int64Ex values are rejected for integer parameters. This is reported at the name
                // position, and validation of the values still continues.
                if((parameter as DataModelObject) != null &&
                   pValueContainer != null && pValueContainer.TechnicalValueType == EnumTechnicalParameterValueType.Int64Ex)
                {
                    isValid = false;
                    ParameterModelPosition position = GetParameterModelPositionForIParameterList(parameter, isSubParameter);
                    position.PositionType = EnumPositionType.Name;
                    resultCollector.SetError(1, Resources.ErrorInt64Ex, position, ValidationResultDepth.Weak);
                }
            }

            // Parameter specific validation
            //
            if (parameter.GetParameterValueListDependencies != null)
            {
                //Validate value dependency
                if (!ValidNoValuesSet(resultCollector, parameter, isSubParameter))
                {
                    isValid = false;
                }

                foreach (IParameterValueDependency valueDependency in parameter.GetParameterValueListDependencies)
                {
                    if (valueDependency.Selector != null)
                    {
                        // &= keeps the first failure while still validating every dependency, so
                        // that all errors are collected. The dependency index is the place of the
                        // dependency in the parameter's list, whatever its selector's place.
                        isValid &= ValidateValueDependency(resultCollector, parameter, valueDependency, parameter.ValueType, 
                                                           parameter.GetParameterValueListDependencies.IndexOf(valueDependency), 
                                                           isSubParameter, symbolValidator);
                    }
                    else
                    {
                        DataModelObject depObj = valueDependency as DataModelObject;
                        if (depObj != null)
                        {
                            isValid &= ValidateValueDependency(resultCollector, parameter, valueDependency, parameter.ValueType, 
                                                               depObj.IndexInMasterContainer, 
                                                               isSubParameter, symbolValidator);
                        }
                    }
                }
            }
                        
            //validate value types in correspondence with parameter type
            Type parameterType = parameter.GetType();
            if (parameterType == typeof(ParameterStruct))
            {
                isValid &= ValidateParameterStruct(resultCollector, parameter as ParameterStruct, symbolValidator);
            }
            else if (parameterType == typeof(ParameterStructList))
            {
                isValid &= ValidateParameterStructList(resultCollector, parameter as ParameterStructList, symbolValidator);
            }

            return isValid;
        }

        /// <summary>
        /// Validates the given <see cref="ParameterStruct"/>.
        /// </summary>
        /// <param name="resultCollector">Used to collect validation errors and warnings.</param>
        /// <param name="parameterStruct">The <see cref="ParameterStruct"/> to be validated.</param>
        /// <param name="symbolValidator">Validator to validate symbols against related project data.</param>
        /// <returns>True if the given parameter struct is valid in its context; otherwise false.</returns>
        private static bool ValidateParameterStruct(IModelValidationResultCollector resultCollector, 
                                                    ParameterStruct parameterStruct, ISymbolValidator symbolValidator)
        {
            bool isValid = true;
            // Members are checked for uniqueness only among their siblings, not against the outer
            // context.
            MultiMap<string, IValidationEntity> parametersInContext = new MultiMap<string, IValidationEntity>();

            foreach (IValidationEntity entity in parameterStruct.Parameters)
            {
                parametersInContext.Add(entity.Name, entity);
            }

            foreach (Entities.Parameter parameter in parameterStruct.Parameters)
            {
                isValid &= ValidateIParameterList(resultCollector, parameter, parametersInContext, symbolValidator, true);

                // A member named the same as its enclosing struct is reported at both positions,
                // once on the struct and once on the member.
                if ( parameter.Name.Equals(parameterStruct.Name, StringComparison.Ordinal) )
                {
                    ParameterModelPosition posStruct = GetParameterModelPositionForIParameterList(parameterStruct, false);
                    ParameterModelPosition posSubp = GetParameterModelPositionForIParameterList(parameter, true);

                    resultCollector.SetError(1, Resources.SubParameterMustNoBeIdenticalToStructName, posStruct, ValidationResultDepth.Weak);
                    resultCollector.SetError(1, Resources.SubParameterMustNoBeIdenticalToStructName, posSubp, ValidationResultDepth.Weak);
                    isValid = false;
                }
                
            }

            return isValid;
        }

        /// <summary>
        /// Validates the given <see cref="ParameterStructList"/>.
        /// </summary>
        /// <param name="resultCollector">Used to collect validation errors and warnings.</param>
        /// <param name="structList">The <see cref="ParameterStructList"/> to be validated.</param>
        /// <param name="symbolValidator">Validator to validate symbols against related project data.</param>
        /// <returns>True if the given parameter struct is valid in its context; otherwise false.</returns>
        private static bool ValidateParameterStructList(IModelValidationResultCollector resultCollector,
                             ParameterStructList structList, ISymbolValidator symbolValidator)
        {
            bool isValid = true;
            MultiMap<string, IValidationEntity> parametersInContext = new MultiMap<string, IValidationEntity>();

            foreach (IValidationEntity entity in structList.ParameterLists)
            {
                parametersInContext.Add(entity.Name, entity);
            }

            foreach (ParameterList parameter in structList.ParameterLists)
            {
                isValid &= ValidateIParameterList(resultCollector, parameter, parametersInContext, symbolValidator, true);
                
                if (parameter.Name.Equals(structList.Name, StringComparison.Ordinal))
                {
                    ParameterModelPosition posStruct = GetParameterModelPositionForIParameterList(structList, false);
                    ParameterModelPosition posSubp = GetParameterModelPositionForIParameterList(parameter, true);

                    resultCollector.SetError(1, Resources.SubParameterMustNoBeIdenticalToStructName, posStruct, ValidationResultDepth.Weak);
                    resultCollector.SetError(1, Resources.SubParameterMustNoBeIdenticalToStructName, posSubp, ValidationResultDepth.Weak);
                    isValid = false;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Validates the selectors of the given <see cref="ParameterFileSection"/>.
        /// </summary>
        /// <param name="resultCollector">The result collector that is used to create entries.</param>
        /// <param name="section">The <see cref="ParameterFileSection"/> to be checked.</param>
        /// <param name="controlVars">The project control variables that form the context.</param>
        /// <returns>True if the selectors of the given <see cref="ParameterFileSection"/> are valid in the given context;
        /// false otherwise.
        /// </returns>
        public static bool ValidateSelectors(IModelValidationResultCollector resultCollector, ParameterFileSection section, IEnumerable<ControlVariable> controlVars)
        {
            if (section == null || section.Selectors == null)
            {
                return true;
            }

            if (section.Selectors.Count == 0)
            {
                return true;
            }


            bool isValid = true;
            ControlVariable controlVar = null;
            IList<ControlVariable> controlVarList = new List<ControlVariable>();
            if (controlVars != null)
            {
                controlVarList = controlVars.ToList();
            }

            ParameterModelPosition position = new ParameterModelPosition
            {
                PositionType = EnumPositionType.Selector,
                Parameter = null,
                Section = new IndexUniqueKey(section.IndexInMasterContainer, section.UniqueKey),
                Group = (section.ParameterGroup != null) ? new IndexUniqueKey(section.ParameterGroup.IndexInMasterContainer, section.ParameterGroup.UniqueKey) : null
            };


            foreach (Selector selector in section.Selectors)
            {
                int iValue;

                position.ValueDependency = new IndexUniqueKey(selector.IndexInMasterContainer, selector.UniqueKey);
                // An error at the selector type is reported for its own selector only.
                position.PositionType = EnumPositionType.Selector;

                // controlVar is assigned only here and is never reset between iterations or
                // sections. The lookup depends solely on the section's default selector, so every
                // selector in the section resolves to the same control variable and the
                // missing-variable error is repeated once per selector.
                if (selector.ParentSection.DefaultSelector != null &&
                    selector.ParentSection.DefaultSelector.CtrlVarDependency != null)
                {
                    // Names are compared with == and are therefore case-sensitive and ordinal.
                    controlVar = controlVarList.FirstOrDefault(cv => cv.FullyQualifiedName == selector.ParentSection.DefaultSelector.CtrlVarDependency.ValueAsString);
                    if (controlVar == null)
                    {
                        position.PositionType = EnumPositionType.SelectorType;
                        resultCollector.SetError(1, Resources.ErrorControlVarMissing, position, ValidationResultDepth.Weak);
                        isValid = false;
                    }
                }

                switch (selector.ParentSection.SelectorType)
                {
                    case EnumSelectorType.String:
                        if (selector.OriginalStringValue.Trim().Length == 0)
                        {
                            resultCollector.SetError(1, Resources.ErrorValueExpected, position, ValidationResultDepth.Weak);
                            isValid = false;
                        }
                        else
                        {
                            // A value counts as duplicated when it appears more than once. Each
                            // copy reports its own error, so two equal selectors give two entries,
                            // one at each position.
                            if (section.Selectors.Count(s => s.OriginalStringValue.Equals(selector.OriginalStringValue, StringComparison.Ordinal)) > 1)
                            {
                                resultCollector.SetError(1, Resources.ErrorSelectorValueMustBeUnique, position, ValidationResultDepth.Weak);
                                isValid = false;
                            }
                        }
                        break;
                    case EnumSelectorType.Integer:
                        // A value is accepted if it parses as decimal or as hex. The duplicate
                        // check below compares raw text only, so "10" and "0xA" are not flagged as
                        // equal.
                        if (!Int32.TryParse(selector.OriginalStringValue, out iValue) && 
                            !ParameterModelStringUtil.IsHexValue(selector.OriginalStringValue, out iValue))
                        {
                            resultCollector.SetError(1, Resources.ErrorIntegerValueExpected, position, ValidationResultDepth.Weak);
                            isValid = false;
                        }

                        // This check runs even when the parse above failed, so a malformed
                        // duplicate value gets both errors.
                        if (section.Selectors.Count(s => s.OriginalStringValue.Equals(selector.OriginalStringValue, StringComparison.Ordinal)) > 1)
                        {
                            resultCollector.SetError(1, Resources.ErrorSelectorValueMustBeUnique, position, ValidationResultDepth.Weak);
                            isValid = false;
                        }
                        break;
                    case EnumSelectorType.ControlVarDep:
                        if (controlVar != null)
                        {
                            switch(controlVar.ValueType)
                            {
                                case EnumControlVariableValueType.Integer:
                                    bool isSelectorValueFound = true;
                                    if(!StandardValueParsers.Int32.ParseValue(selector.OriginalStringValue, out iValue) &&
                                       !ParameterModelStringUtil.IsHexValue(selector.OriginalStringValue, out iValue))
                                    {
                                        if(controlVar.ValueTable != null)
                                        {
                                            //
                                            // There might be the possibility that the values are just text in the selectors which are taken out of the value table.
                                            // This is also valid in this case.
                                            //
                                            if(!TryGetValueFromValueTable(controlVar, selector, out iValue))
                                            {
                                                resultCollector.SetError(1, Resources.ErrorIntegerValueOrValueTableEntryExpected, position, ValidationResultDepth.Weak);
                                                isValid = false;
                                                isSelectorValueFound = false;
                                            }
                                        }
                                        else
                                        {
                                            resultCollector.SetError(1, Resources.ErrorIntegerValueExpected, position, ValidationResultDepth.Weak);
                                            isValid = false;
                                            isSelectorValueFound = false;
                                        }
                                        
                                    }
                                    // Range and possible values are checked for each selector whose
                                    // value was found, so iValue is never read when parsing failed.
                                    if(isSelectorValueFound)
                                    {
                                        if (controlVar.Min != null && controlVar.Max != null)
                                        {
                                            // The bounds are inclusive. For example, with Min 0
                                            // and Max 7, the value 7 passes and 8 raises the
                                            // warning. This is class 2, so it does not affect the
                                            // method's result.
                                            if ((iValue < controlVar.Min.IntegerValue) || (iValue > controlVar.Max.IntegerValue))
                                            {
                                                resultCollector.SetError(2, string.Format(CultureInfo.CurrentCulture, Resources.WarningCtrlVarNotInRange, controlVar.FullyQualifiedName), position, ValidationResultDepth.Weak);
                                            }
                                        }
                                        else if (controlVar.PossibleValues != null && controlVar.PossibleValues.Count > 0)
                                        {
                                            // A warning is given only when no possible value
                                            // matches. With possible values {1, 2, 4}, the
                                            // selector value 3 warns and 4 does not. Min and Max
                                            // take precedence: possible values are only checked
                                            // when Min or Max is missing.
                                            if (controlVar.PossibleValues.All(val => (val.IntegerValue != iValue)))
                                            {
                                                resultCollector.SetError(2, string.Format(CultureInfo.CurrentCulture, Resources.WarningCtrlVarNotInPossibleValues, controlVar.FullyQualifiedName, selector.OriginalStringValue), position, ValidationResultDepth.Weak); 
                                            }
                                        }
                                    }
                                    break;
                                case EnumControlVariableValueType.String:
                                    if (selector.OriginalStringValue.Trim().Length == 0)
                                    {
                                        resultCollector.SetError(1, Resources.ErrorValueExpected, position, ValidationResultDepth.Weak);
                                        isValid = false;
                                    }
                                    break;

                                // A double control variable, or any type not listed here, cannot
                                // key selectors, so the selector type itself is reported.
                                case EnumControlVariableValueType.Double://tyically never used for selectors
                                default:
                                    position.PositionType = EnumPositionType.SelectorType;
                                    resultCollector.SetError(1, string.Format(CultureInfo.CurrentCulture, Resources.ErrorControlVarType, controlVar.ValueType, selector.IndexInMasterContainer), position, ValidationResultDepth.Weak);
                                    isValid = false;
                                    break;
                            }
                            
                            Selector thisSselector = selector;
                            // Every pair of selectors is compared from both sides, so one
                            // duplicated pair produces an error at each of the two selectors.
                            // Capturing the selector in a local copies it for the lambda.
                            foreach(Selector otherSelector in section.Selectors.Where(s => s != thisSselector))
                            {
                                if( HasEqualSelectorValue(otherSelector, thisSselector, controlVarList) )
                                {
                                    resultCollector.SetError(1, Resources.ErrorSelectorValueMustBeUnique, position, ValidationResultDepth.Weak);
                                    isValid = false;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }

            }

            //
            //Values in possible values of CtrlVar list are not assigned
            //
            if (section.SelectorType == EnumSelectorType.ControlVarDep && controlVar != null && controlVar.PossibleValues != null)
            {
                foreach (int possibleValue in controlVar.PossibleValues.Select(pv => pv.IntegerValue))
                {
                    bool hasValue = false;
                    foreach (Selector selector in section.Selectors)
                    {
                        int val;
                        // Unlike the ControlVarDep check above, this uses Int32.TryParse rather
                        // than StandardValueParsers, so the two steps may accept different
                        // spellings.
                        if (Int32.TryParse(selector.OriginalStringValue, out val) || 
                            ParameterModelStringUtil.IsHexValue(selector.OriginalStringValue, out val) ||
                            TryGetValueFromValueTable(controlVar, selector, out val))
                        {
                            if (val == possibleValue)
                            {
                                hasValue = true;
                                break;
                            }
                        }
                    }

                    if (!hasValue)
                    {
                        position.PositionType = EnumPositionType.SelectorType;
                        position.ValueDependency = new IndexUniqueKey(section.Selectors[0].IndexInMasterContainer, section.Selectors[0].UniqueKey);
                        resultCollector.SetError(3, Resources.InfoNotAllPossibleValuesUsed, position, ValidationResultDepth.Weak);
                        break;
                    }
                }
            }


            return isValid;
        }

        /// <summary>
        /// Trys to get value form value table
        /// </summary>
        /// <param name="controlVar"></param>
        /// <param name="selector"></param>
        /// <param name="integerValue">If true is returned then this is the assigned value of the value table to the selector text</param>
        /// <returns>True if the text of the selector is in the value table.</returns>
        private static bool TryGetValueFromValueTable(ControlVariable controlVar, Selector selector, out int integerValue)
        {
            // -1 is only a placeholder for the out parameter; callers must check the return value
            // before using it.
            integerValue = -1;
            if(controlVar.ValueTable == null)
            {
                return false;
            }
            // Texts are matched ordinally and case-sensitively. If a text appears more than once,
            // the first entry wins.
            ValueTableEntry entry = controlVar.ValueTable.Entries.FirstOrDefault(et => et.Text.Equals(selector.OriginalStringValue, StringComparison.Ordinal));
            if(entry == null)
            {
                return false;
            }
            integerValue = entry.Value;
            return true;
        }

        /// <summary>
        /// Checks if both selectors contain the same value.
        /// </summary>
        /// <param name="sel1">The first selector to check.</param>
        /// <param name="sel2">The second selector to check.</param>
        /// <param name="controlVars">The list of control variables.</param>
        /// <returns>True if both selector contain the same value; false otherwise.</returns>
        private static bool HasEqualSelectorValue(Selector sel1, Selector sel2, IEnumerable<ControlVariable> controlVars)
        {
            // Values are first compared as plain text. A value-table text then counts as equal to
            // its number written in invariant culture. For example, with the entry "Low" = 0, the
            // selectors "Low" and "0" are equal in either order.
            bool isEqual = (sel1.ValueAsString == sel2.ValueAsString);

            if (!isEqual && sel1.ParentSection.DefaultSelector != null && sel1.ParentSection.DefaultSelector.CtrlVarDependency != null && controlVars != null)
            {
                ControlVariable controlVar = controlVars.FirstOrDefault(cv => cv.FullyQualifiedName == sel1.ParentSection.DefaultSelector.CtrlVarDependency.ValueAsString);
                if (controlVar != null && controlVar.ValueTable != null)
                {
                    foreach (ValueTableEntry entry in controlVar.ValueTable.Entries)
                    {
                        if (entry.Text == sel1.ValueAsString)
                        {
                            if (entry.Value.ToString(CultureInfo.InvariantCulture) == sel2.ValueAsString)
                            {
                                isEqual = true;
                            }
                        }
                        else if (entry.Text == sel2.ValueAsString)
                        {
                            if (entry.Value.ToString(CultureInfo.InvariantCulture) == sel1.ValueAsString)
                            {
                                isEqual = true;
                            }
                        }
                    }
                }
            }

            return isEqual;
        }

        /// <summary>
        /// Validates the given value dependency.
        /// </summary>
        /// <param name="resultCollector">The result collector that is used to create entries.</param>
        /// <param name="parameter">The parameter that is relevant.</param>
        /// <param name="dependency">The dependency to be validated.</param>
        /// <param name="type">The type of the parameter from to be validated.</param>
        /// <param name="depIndex">The index of the <see cref="dependency"/> in relation to the <see cref="parameter"/>.</param>
        /// <param name="isSubParameter">Specifies if this is a sub parameter of a struct or struct list.</param>
        /// <param name="symbolValidator">Validator to validate symbols against related project data.</param>
        /// <returns>
        /// true if the given value dependency is valid in the context of the given parameter.
        /// </returns>
        private static bool ValidateValueDependency(IModelValidationResultCollector resultCollector, IParameterList parameter,
                                             IParameterValueDependency dependency, EnumParameterValueType type, int depIndex, 
                                             bool isSubParameter, ISymbolValidator symbolValidator)
        {
            bool isValid = true;
            
            foreach (ParameterValue value in dependency.GetValues.Where(val => (null != val)))
            {
                //validate value in corespondence with parameter type
                bool valueIsValid = true;

                // A negative index marks a value that is not held in the master container. Passing
                // 0 keeps the value index inside the range checked by IsValueStringValidForType,
                // so a position is still built, and the unique key is then corrected after a
                // failure.
                if (value.IndexInMasterContainer < 0)
                {
                    valueIsValid &= IsValueStringValidForType(resultCollector,
                                                              parameter, value.OriginalStringValue, type,
                                                              0,/*invalid index = 0*/ depIndex, 
                                                              isSubParameter, value.UniqueKey, symbolValidator);
                }
                else
                {
                    valueIsValid &= IsValueStringValidForType(resultCollector,
                                                              parameter, value.OriginalStringValue, type,
                                                              value.IndexInMasterContainer, depIndex, 
                                                              isSubParameter, value.UniqueKey, symbolValidator);
                }

                if (!valueIsValid)
                {
                    //positionstring is already correct if value belongs to dependency i.e. signal left to val = 100
                    //if val belongs to selector position point to dependency of value
                    IParameterValueDependency depObj = value.Parent as IParameterValueDependency;
                    if (depObj != null && depObj.Selector != null && resultCollector.Results.Any() )
                    {
                        // The last result in the collector is taken to be the entry that
                        // IsValueStringValidForType just created for this value. That holds
                        // because every failing path there calls SetError before returning false.
                        // A new failing path that returns false without adding a result would make
                        // this rewrite someone else's entry.
                        resultCollector.Results.Last().ModelPosition.ValueDependency = 
                            new IndexUniqueKey(depObj.Selector.IndexInMasterContainer, depObj.Selector.UniqueKey);
                    }
                    // Value is set by IsValueStringValidForType only when a value index maps to an
                    // existing value object. Any change that leaves Value unset on a failing path
                    // makes this line throw a NullReferenceException.
                    resultCollector.Results.Last().ModelPosition.Value.UniqueKey = value.UniqueKey;
                    resultCollector.Results.Last().ModelPosition.PositionType = EnumPositionType.Value;
                    isValid = false;
                }
            }
            

            return isValid;
        }
        
        /// <summary>
        /// Validates that the value represented by the value string is valid for the given type
        /// </summary>
        /// <param name="resultCollector">The result collector that is used to create entries.</param>
        /// <param name="parameter">The parameter that 'owns' the given value stirng.</param>
        /// <param name="value">the value string to be checked</param>
        /// <param name="type">the type of the value</param>
        /// <param name="valueIndex">Index of value</param>
        /// <param name="dependencyIndex">The index of the <see cref="dependency"/> in relation to the <see cref="parameter"/>.</param>
        /// <param name="isSubParameter">Specifies if this is a sub parameter of a struct or struct list.</param>
        /// <param name="uniqueKey">Unique key of value</param>
        /// <param name="symbolValidator">Validator to validate symbols against related project data.</param>
        /// <returns>true if the value is valid for the given type</returns>
        public static bool IsValueStringValidForType(IModelValidationResultCollector resultCollector, IParameterList parameter, 
                                              String value, EnumParameterValueType type, 
                                              int valueIndex, int dependencyIndex, 
                                              bool isSubParameter, int uniqueKey, 
                                              ISymbolValidator symbolValidator)
        {
            ParameterModelPosition position = new ParameterModelPosition();
            
            DataModelObject parObj = parameter as DataModelObject;
            if(parObj != null)
            {   
                position.Parameter = new IndexUniqueKey(parObj.IndexInMasterContainer, parObj.UniqueKey);
                if(parameter.GetParameterValueListDependencies != null &&
                   dependencyIndex  >= 0 && dependencyIndex < parameter.GetParameterValueListDependencies.Count)
                {
                    DataModelObject depObj = parameter.GetParameterValueListDependencies[dependencyIndex] as DataModelObject;
                    if(depObj != null)
					{   
						// it is valid for the project to have an empty line of values,
                        //therefore this property is allowed to be not set
                        position.ValueDependency = new IndexUniqueKey(depObj.IndexInMasterContainer, depObj.UniqueKey);
                        if (parameter.GetParameterValueListDependencies[dependencyIndex].Selector != null)
                        {
						    position.ValueDependency = new IndexUniqueKey(parameter.GetParameterValueListDependencies[dependencyIndex].Selector.IndexInMasterContainer, parameter.GetParameterValueListDependencies[dependencyIndex].Selector.UniqueKey);
                        }
					}

                    IParameterValueDependency valueList = depObj as IParameterValueDependency;
                    if (valueList != null && valueList.GetValues != null &&
                        valueIndex >= 0 && valueIndex < valueList.GetValues.Count)
                    {
                        DataModelObject valuObj = valueList.GetValues[valueIndex];
                        if (valuObj != null)
                        {
                            position.Value = new IndexUniqueKey(valuObj.IndexInMasterContainer, valuObj.UniqueKey);
                        }
                        // The value position type is set only when the value index resolves.
                        // Otherwise the position stays at parameter level.
                        position.PositionType = EnumPositionType.Value;

                        if (isSubParameter)
                        {
                            DataModelObject parent = parObj.LogicalParent as DataModelObject;
                            if (parent != null)
                            {
                                position.SubParameter = new IndexUniqueKey(position.Parameter);
                                position.Parameter = new IndexUniqueKey(parent.IndexInMasterContainer, parent.UniqueKey);
                            }
                        }
                    }
                }
                

                AddSectionAndGroupInfo(parObj, position, isSubParameter);
            }

            switch (type)
            {
                case EnumParameterValueType.Integer:
                    {
                        if (value.Length == 0)
                        {
                            resultCollector.SetError(1, Resources.ErrorValueExpected, position, ValidationResultDepth.Strong);
                            return false;
                        }

                        // Decimal and hex 64-bit forms are accepted before the symbol validator is
                        // consulted.
                        if (ParameterModelStringUtil.TryParse(value, out Int64 i64Value, out bool isFormatError) ||
                            ParameterModelStringUtil.IsHexValue(value, out i64Value, out isFormatError))
                        {
                            return true;
                        }
                        else
                        {
                            if( null!=symbolValidator && 
                                symbolValidator.ValidateSymbolValue(value, type, out var msg))
                            {
                                // A symbol match with a non-empty message is still a failure, and
                                // the message is reported as the error.
                                if(string.IsNullOrEmpty(msg))
                                {
                                    // valid symbol & value
                                    return true;
                                }
                                resultCollector.SetError(1, msg, position, ValidationResultDepth.Weak);
                            }
                            else
                            {
                                resultCollector.SetError(1, Resources.ErrorIntegerValueExpected, position, ValidationResultDepth.Weak);
                            }
                            return false;
                        }

                    }
                case EnumParameterValueType.Float:
                    {
                        if (value.Length == 0)
                        {
                            resultCollector.SetError(1, Resources.ErrorValueExpected, position, ValidationResultDepth.Strong);
                            return false;
                        }

                        if (StandardValueParsers.Double.ParseValue(value, out Double dValue))
                        {
                            return true;
                        }
                        else
                        {
                            if (null != symbolValidator &&
                                symbolValidator.ValidateSymbolValue(value, type, out var msg))
                            {
                                if (string.IsNullOrEmpty(msg))
                                {
                                    // valid symbol & value
                                    return true;
                                }
                                resultCollector.SetError(1, msg, position, ValidationResultDepth.Weak);
                            }
                            else
                            {
                                resultCollector.SetError(1, Resources.ErrorDoubleValueExpected, position, ValidationResultDepth.Weak);
                            }
                            return false;
                        }
                        
                    }
                case EnumParameterValueType.Data:
                    {
                        bool isValid = true;
                        // Spaces are ignored, and every remaining pair must be a hex byte. For
                        // example, "0A 1f" gives "0A1f", which passes, while "ABC" fails on its
                        // odd length. Every bad pair adds its own error.
                        string result = value.Replace(" ", "");

                        if (result.Length == 0)
                        {
                            resultCollector.SetError(1, Resources.ErrorValueExpected, position, ValidationResultDepth.Strong);
                            return false;
                        }

                        if (result.Length % 2 != 0)
                        {
                            resultCollector.SetError(1, Resources.ErrorHexDigitsExpected, position, ValidationResultDepth.Weak);
                            return false;
                        }

                        for (int i = 0; i < result.Length; i += 2)
                        {
                            if (!Byte.TryParse(result.Substring(i, 2),
                                                      NumberStyles.AllowHexSpecifier,
                                                      null,
                                                      out byte byteValue))
                            {
                                resultCollector.SetError(1, Resources.ErrorHexDigitsExpected, position, ValidationResultDepth.Weak);
                                isValid = false;
                            }
                        }
                        return isValid;
                    }
                case EnumParameterValueType.Unspec:
                case EnumParameterValueType.String:
                    return true;
                case EnumParameterValueType.Signal:
                case EnumParameterValueType.EnvvarInt:
                case EnumParameterValueType.EnvvarFloat:
                case EnumParameterValueType.EnvvarString:
                case EnumParameterValueType.EnvvarData:
                case EnumParameterValueType.SysvarInt:
                case EnumParameterValueType.SysvarLongLong:
                case EnumParameterValueType.SysvarFloat:
                case EnumParameterValueType.SysvarString:
                case EnumParameterValueType.SysvarData:
                case EnumParameterValueType.SysvarIntArray:
                case EnumParameterValueType.SysvarFloatArray:
                case EnumParameterValueType.Network:
                case EnumParameterValueType.Node:
                case EnumParameterValueType.Message:
                case EnumParameterValueType.FrFrame:
                case EnumParameterValueType.PDU:
                case EnumParameterValueType.FrPDU:
                    if (string.IsNullOrEmpty(value))
                    {
                        resultCollector.SetError(1, Resources.ErrorValueExpected, position, ValidationResultDepth.Strong);
                        return false;
                    }
                    //
                    //If no symbol validator exists there is no possibility to check the project data.
                    //
                    if(null==symbolValidator)
                    {
                        return true;
                    }
                    // For symbol types, the return value is ignored; only a non-empty message
                    // counts as failure.
                    symbolValidator.ValidateSymbolValue(value, type, out var errorMsg);
                    if(!string.IsNullOrEmpty(errorMsg))
                    {
                        resultCollector.SetError(1, errorMsg, position, ValidationResultDepth.Weak);
                        return false;
                    }
                    return true;
                // Value types not listed here are always invalid, and no result entry is added for
                // them.
                default:
                    return false;
            }

        }

        /// <summary>
        /// Validates the uniqueness of a given name in the context of the given parameters and the id of the given parameter
        /// </summary>
        /// <param name="resultCollector">The result collector that is used to create entries.</param>
        /// <param name="parameter">The parameter that is relevant.</param>
        /// <param name="name">The name of the parameter</param>
        /// <param name="namespaceString">The namespace string of the parameter</param>
        /// <param name="parametersInContext">The parameters to be used as context.</param>
        /// <param name="isSubParameter">True if this is a sub parameter of a struct or struct list.</param>
        /// <param name="namespaces">Collection of all namespaces from parametersInContext</param>
        /// <returns>true if the given name is unique in the given context</returns>
        public static bool ValidateNameAndUniqueness(IModelValidationResultCollector resultCollector, IParameterList parameter, 
                                              String name, String namespaceString, 
                                              MultiMap<String, IValidationEntity> parametersInContext, bool isSubParameter, 
                                              HashSet<String> namespaces)
        {
            bool retValue = true;

            ParameterModelPosition pos = GetParameterModelPositionForIParameterList(parameter, isSubParameter);

            if (name.Length == 0)
            {
                if (isSubParameter)
                {
                    resultCollector.SetError(1, Resources.SubParameterMustBeCIdentifierAndUnique, pos, ValidationResultDepth.Weak);
                }
                else
                {
                    resultCollector.SetError(1, Resources.ErrorNameMustBeSet, pos, ValidationResultDepth.Weak);
                }
                retValue = false;
            }
            else
            {
                if (!Regex.IsMatch(name, cNamePattern))
                {
                    if (isSubParameter)
                    {
                        resultCollector.SetError(1, Resources.SubParameterMustBeCIdentifierAndUnique, pos, ValidationResultDepth.Weak);
                    }
                    else
                    {
                        resultCollector.SetError(1, Resources.ErrorNameMustBeCIdentifier, pos, ValidationResultDepth.Weak);
                    }
                    retValue = false;
                }

                if (retValue)
                {
                    if (IsCSharpKeyword(name))
                    {
                        resultCollector.SetError(1, String.Format(Resources.ErrorIsIdentifier, name), pos, ValidationResultDepth.Weak);
                        retValue = false;
                    }
                }
                
                if (namespaceString != null)
                {
                    // Collect all namespaces for checking for namespace name collisions 
                    if (namespaces != null)
                    {
                        namespaces.Add(namespaceString);
                    }

                    // Empty segments are dropped, so doubled or trailing separators are not
                    // reported. If several segments are bad, only the last error found is
                    // reported.
                    string[] nsParts = namespaceString.Split(new string[] { NamespaceExt.sNamespaceSeparator }, StringSplitOptions.RemoveEmptyEntries);
                    string err = null;
                    foreach (string nsPart in nsParts)
                    {
                        if (!Regex.IsMatch(nsPart, cNamePattern))
                        {
                            err = Resources.ErrorNamespaceMustBeCIdentifier;
                        }
                        else if (IsCSharpKeyword(nsPart))
                        {
                            err = String.Format(Resources.ErrorIsIdentifier, nsPart);
                        }                            
                    }
                    if (err != null)
                    {
                        pos.PositionType = EnumPositionType.Namespace;
                        resultCollector.SetError(1, err, pos, ValidationResultDepth.Weak);
                        retValue = false;
                    }
                }
            }
            
            // Reaching this check needs a valid name, so a malformed name never also reports a
            // duplicate. Entries with the same name are looked up across all contexts, and a
            // parameter is skipped when compared with itself by reference.
            if(retValue && parametersInContext.ContainsKey(name))
            {
                IList<IValidationEntity> parameters = parametersInContext[name];

                foreach (IValidationEntity p in parameters)
                {
                    //a parameter can't conflict with itself
                    if (parameter == null || parameter != p)
                    {
                        if (isSubParameter)
                        {
                            //subparameter conflict without respect to namespaces
                            resultCollector.SetError(1, Resources.SubParameterMustBeUnique, pos, ValidationResultDepth.Weak);
                            retValue = false;
                            break;
                        }
                        //no namespace specified => check for none existing namespace
                        else if (string.IsNullOrEmpty(namespaceString))
                        {
                            if ((p.Namespace != null) && ! string.IsNullOrEmpty(p.Namespace.FullyQualifiedName))
                            {
                                continue;
                            }
                        }
                        // normal check for same parameter name-namespace combination
                        else if ((p.Namespace == null) || namespaceString != p.Namespace.FullyQualifiedName)
                        {
                            continue;
                        }
                        resultCollector.SetError(1, Resources.ErrorMustBeUnique, pos, ValidationResultDepth.Weak);
                        retValue = false;
                        break;
                    }
                }
            }    
            
            // Check whether the fully qualified name 
            if (retValue)
            {
                // new fully qualified name
                string qualifiedName = namespaceString;             
                if (string.IsNullOrEmpty(qualifiedName))
                {                    
                    qualifiedName = name;
                }
                else
                {
                    qualifiedName = qualifiedName + NamespaceExt.sNamespaceSeparator + name;
                }
                
                // Check if name is already used as namespace name
                if (namespaces != null && namespaces.Contains(qualifiedName))
                {
                    resultCollector.SetError(1, Resources.ErrorNameMustNotEqualNamespace, pos, ValidationResultDepth.Weak);
                    retValue = false;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Checks if the given value is a valid identifier in C#.
        /// </summary>
        /// <param name="value">The value that will be checked.</param>
        /// <returns>True if the given value is an invalid C# identifier; false otherwise.</returns>
        private static bool IsCSharpKeyword(string value)
        {
            // CodeDom rejects both keywords and malformed identifiers. The name pattern has
            // already ruled out malformed text, so a false result here means a keyword.
            return !sCodeDomProvider.IsValidIdentifier(value);
        }
        
        private static ParameterModelPosition GetParameterModelPositionForIParameterList(IParameterList parameter, bool isSubParameter)
        {            
            ParameterModelPosition position = new ParameterModelPosition();

            DataModelObject parObj = parameter as DataModelObject;
            if (parObj != null)
            {
                position.Parameter = new IndexUniqueKey(parObj.IndexInMasterContainer, parObj.UniqueKey);
                if (isSubParameter)
                {
                    DataModelObject parent = parObj.LogicalParent as DataModelObject;
                    if (parent != null)
                    {
                        position.PositionType = EnumPositionType.SubParameterName;
                        position.SubParameter = new IndexUniqueKey(position.Parameter);
                        position.Parameter = new IndexUniqueKey(parent.IndexInMasterContainer, parent.UniqueKey);
                    }
                }
                else
                {
                    position.PositionType = EnumPositionType.Name;
                }

                AddSectionAndGroupInfo(parObj, position, isSubParameter);
            }
            return position;
        }

        private static void AddSectionAndGroupInfo(DataModelObject modelObj, ParameterModelPosition position, bool isSubParameter)
        {
            // For a sub-parameter, the section is one level further up: member, then struct, then
            // section. The group is the section's parent.
            DataModelObject parent = modelObj.Parent;
            if (isSubParameter)
            {
                if (parent == null)
                {
                    return;
                }
                parent = parent.Parent;
            }
            if (parent == null)
            {
                return;
            }
            position.Section = new IndexUniqueKey(parent.IndexInMasterContainer, parent.UniqueKey);
            
            parent = parent.Parent;
            if (parent == null)
            {
                return;
            }
            position.Group = new IndexUniqueKey(parent.IndexInMasterContainer, parent.UniqueKey);
        }
    }
}
