/*
 * Serializes a ParameterModel into a tab-separated text format, either into a file
 * (WriteParameterDB) or into a string (WriteToString). Both routes go through WriteToStream, which
 * writes a header line and then walks every group of the model's ParameterDB. For each group it
 * may write a Group line, then sends each file section by its ParameterType to the writer for
 * scalars, scalar lists, structs or struct lists. Each of these writers has a single-record and a
 * multi-record layout; multi-record layouts add a SelectorType row, usually a DefaultSelector row,
 * and one value column per selector. Every name, info text, selector and value passes through
 * GetStringWithoutDelimiterAndNewLine, so no text can break the tab and line structure.
 * OmitEmptyGroup and ReplaceAutoType are read while writing, so they must be set before a write
 * call to take effect.
 */
namespace Vector.OBVETEC.Models.Parameter.Persistency
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using Entities;
    using ModelCommon;

    /// <summary>
    /// Writes the parameterModel in place dependent format files on file system.
    /// </summary>
    public class ModelWriter
    {
        /// <summary>
        /// The parameter model to write
        /// </summary>
        private readonly ParameterModel mModel;

        #region Constructors

        /// <summary>
        /// Both flags start false, so by default groups with empty names are still written and
        /// auto-typed values are written as Auto. The model isn't checked here; a null model makes
        /// WriteToStream fail on its first access and return false.
        /// </summary>
        public ModelWriter(ParameterModel model)
        {
            OmitEmptyGroup = false;
            ReplaceAutoType = false;
            mModel = model;
        }

        #endregion

        #region Properties

        /// <summary>
        /// if true, empty groups are not written to the paramDb.
        /// </summary>
        public bool OmitEmptyGroup { private get; set; }

        /// <summary>
        /// if true, AUTO is replaced by real value types.
        /// </summary>
        public bool ReplaceAutoType { private get; set; }

        #endregion

        #region Public

        /// <summary>
        /// Creates or overwrites fileName (append is false) and returns WriteToStream's result. An
        /// exception while opening the file comes from the StreamWriter constructor, outside
        /// WriteToStream's try, so it reaches the caller instead of becoming false; a false result
        /// can leave a partly written file behind.
        /// </summary>
        public bool WriteParameterDB(string fileName)
        {
            using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.Default))
                return WriteToStream(sw);
        }

        /// <summary>
        /// Returns the whole text, or an empty string when writing failed, so an empty result also
        /// means failure. Reading sw.ToString() after WriteToStream has closed the writer works
        /// because a StringWriter keeps its buffer after Close.
        /// </summary>
        public string WriteToString()
        {
            using (StringWriter sw = new StringWriter())
            {
                bool ret = WriteToStream(sw);
                return ret ? sw.ToString() : string.Empty;
            }
        }

        #endregion

        #region private

        #region Write

        /// <summary>
        /// Writes complete parameter database in file that is already open.
        /// </summary>
        /// <param name="sw"></param>
        /// <returns></returns>
        private bool WriteToStream(TextWriter sw)
        {
            // Any exception from the model or the writer makes the method return false; text
            // already written stays in the writer.
            try
            {
                sw.WriteLine("Vector Parameter" + '\t' + "1.0");
                // Without a ParameterDB only the header line is written and the call still counts
                // as success.
                if (mModel.ParameterDB == null) return true;
                foreach (ParameterGroup group in mModel.ParameterDB.ParameterGroups)
                {
                    // Visible only decides whether the Group line is written; the group's sections
                    // are written either way.
                    if (group.Visible)
                        WriteGroup(sw, group);

                    foreach (ParameterFileSection fileSection in group.ParameterFileSections)
                    {
                        // Section types not in this switch produce no output. Each case casts with
                        // as, so a section whose class doesn't match its ParameterType reaches its
                        // writer as null; only WriteParameterLists returns early on that, and in
                        // the other writers the exception ends in the catch below and gives false.
                        switch (fileSection.ParameterType)
                        {
                            case EnumParameterType.Scalar:
                                WriteParameters(sw, fileSection as ScalarParameterFileSection);
                                break;
                            case EnumParameterType.List:
                                WriteParameterLists(sw, fileSection as ScalarListParameterFileSection);
                                break;
                            case EnumParameterType.Set:
                                WriteParameterStructs(sw, fileSection as StructParameterFileSection);
                                break;
                            case EnumParameterType.SetList:
                                WriteParameterStructLists(sw, fileSection as StructListParameterFileSection);
                                break;
                        }
                    }
                }
                // Closing here flushes the writer; both public callers also dispose it through
                // their using blocks.
                sw.Close();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The line is built first but written only when the name isn't empty or OmitEmptyGroup is
        /// off; e.g. a group named "" gives "Group\t" with the flag off and no line with it on.
        /// </summary>
        private void WriteGroup(TextWriter fs, ParameterGroup group)
        {
            string line = "Group";
            line = line + '\t';
            line = line + GetStringWithoutDelimiterAndNewLine(group.Name);

            if (String.IsNullOrEmpty(group.Name) && OmitEmptyGroup)
                return;

            fs.WriteLine(line);
        }

        /// <summary>
        /// Single record writes the type keyword, a column header and one line per parameter
        /// holding all its dependency values in order. Multi record also writes a selector header
        /// and, unless selectors come from a control variable, a DefaultSelector line, then one
        /// line per parameter with one value cell per selector. A blank line closes the section in
        /// both cases.
        /// </summary>
        private void WriteParameters(TextWriter fs, ScalarParameterFileSection fileSection)
        {
            if (!fileSection.IsMultiRecord)
            {
                WriteParameterType(fs, "ScalarSingleRecord");
                fs.WriteLine("Name\tType\tInfo\tValue");

                foreach (Parameter param in fileSection.Parameters)
                    WriteParameter(fs, param);
            }
            else
            {
                WriteParameterType(fs, "ScalarMultiRecord");
                fs.WriteLine("Name\tType\tInfo\tValue");
                fs.WriteLine(GetSelectorHeaderForScalarParameters(fileSection));

                if (fileSection.SelectorType != EnumSelectorType.ControlVarDep)
                    fs.WriteLine(GetDefaultSelectorLine(fileSection));

                foreach (Parameter param in fileSection.Parameters)
                    WriteMultiParameter(fs, param, fileSection);
            }
            fs.WriteLine();
        }

        /// <summary>
        /// Writes name, type and info, then one extra cell per value dependency in dependency
        /// order, without looking at selectors. Example: parameter p in namespace A, Integer, info
        /// "gain", one value 5 gives "A::p\tInteger\tgain\t5".
        /// </summary>
        private void WriteParameter(TextWriter fs, Parameter para)
        {
            StringBuilder line = new StringBuilder(GetNameWithNamespace(para.Namespace, para.Name));
            string autoType = ConvertValueType(para.ValueAutoType, para.ValueType);

            line.Append("\t" + autoType + '\t' + GetStringWithoutDelimiterAndNewLine(para.InfoString));

            foreach (ParameterValueDependency dp in para.ParameterValueDependencies)
            {
                line.Append('\t');
                line.Append(GetStringWithoutDelimiterAndNewLine(dp.Value.OriginalStringValue));
            }
            fs.WriteLine(line);
        }

        /// <summary>
        /// Cells follow the section's selector order, not the parameter's dependency order: for
        /// each selector a tab opens the cell and the values of the dependencies whose Selector
        /// equals it are appended. A selector with no matching dependency leaves an empty cell, so
        /// the cells stay under the selector header.
        /// </summary>
        private void WriteMultiParameter(TextWriter fs, Parameter para, ParameterFileSection fileSection)
        {
            StringBuilder line = new StringBuilder(GetNameWithNamespace(para.Namespace, para.Name));
            string autoType = ConvertValueType(para.ValueAutoType, para.ValueType);

            line.Append("\t" + autoType + '\t' + GetStringWithoutDelimiterAndNewLine(para.InfoString));

            foreach (Selector s in fileSection.Selectors)
            {
                line.Append('\t');
                foreach (ParameterValueDependency dp in para.ParameterValueDependencies)
                    if (dp.Selector == s)
                        line.Append(GetStringWithoutDelimiterAndNewLine(dp.Value.OriginalStringValue));
            }
            fs.WriteLine(line);
        }

        /// <summary>
        /// Writes the header lines once and then one block of rows per list. Unlike WriteParameters
        /// it writes no closing blank line of its own, because each list block already ends with
        /// one.
        /// </summary>
        private void WriteParameterLists(TextWriter fs, ScalarListParameterFileSection fileSection)
        {
            if (fileSection == null)
                return;

            if (!fileSection.IsMultiRecord)
            {
                WriteParameterType(fs, "ScalarListSingleRecord");
                fs.WriteLine("Name\tType\tInfo\tValues");
            }
            else
            {
                WriteParameterType(fs, "ScalarListMultiRecord");
                fs.WriteLine("Name\tType\tInfo\tValues");
                fs.WriteLine(GetSelectorHeaderForScalarParameters(fileSection));

                if (fileSection.SelectorType != EnumSelectorType.ControlVarDep)
                    fs.WriteLine(GetDefaultSelectorLine(fileSection));
            }

            foreach (ParameterList paraList in fileSection.ParameterLists)
                WriteParameterList(fs, paraList, fileSection);
        }

        /// <summary>
        /// A list is written as several rows. The first row carries name, type, info and value 0 of
        /// each selector's column, or of the first dependency in single record. Each later row i
        /// starts with three empty cells and carries value i. Rows go on while at least one column
        /// still has a value at index i.
        /// </summary>
        private void WriteParameterList(TextWriter fs, ParameterList paraList, ParameterFileSection fileSection)
        {
            // write Line for scalar list parameter
            StringBuilder line = new StringBuilder(GetNameWithNamespace(paraList.Namespace, paraList.Name));
            string autoType = ConvertValueType(paraList.ValueAutoType, paraList.ValueType);
            line.Append("\t" + autoType + '\t' + GetStringWithoutDelimiterAndNewLine(paraList.InfoString));

            // For each selector only the first dependency with that selector is used; an empty
            // value list leaves its cell empty.
            if (fileSection.IsMultiRecord)
            {
                foreach (Selector s in fileSection.Selectors)
                {
                    line.Append('\t');
                    foreach (ParameterValueListDependency dep in paraList.ParameterValueListDependencies)
                        if (dep.Selector == s)
                        {
                            if (dep.Values.Count <= 0)
                                break;
                            line.Append(GetStringWithoutDelimiterAndNewLine(dep.Values[0].OriginalStringValue));
                            break;
                        }
                }
            }
            else
                if (paraList.ParameterValueListDependencies.Count > 0 && paraList.ParameterValueListDependencies[0].Values.Count > 0)
            {
                // Single record uses only the first dependency; with no dependency or an empty
                // value list no value cell is written at all.
                line.Append('\t');
                line.Append(GetStringWithoutDelimiterAndNewLine(paraList.ParameterValueListDependencies[0].Values[0].OriginalStringValue));
            }
            line.AppendLine();

            // lineBreak starts true to enter the loop and is reset for each row; it becomes true
            // only when some column has a value at index i, so the loop ends at the first row
            // where every column is used up. Example, single record with values 1, 2, 3: rows
            // "X\tInteger\tinfo\t1", "\t\t\t2" and "\t\t\t3"; at i = 3 nothing is found and the
            // loop stops.
            bool lineBreak = true;
            for (int i = 1; lineBreak; i++)
            {
                string lineAppend = "\t";
                lineAppend = lineAppend + '\t';
                lineBreak = false;
                if (fileSection.IsMultiRecord)
                {
                    foreach (Selector s in fileSection.Selectors)
                    {
                        // The tab is added for every selector, also for ones already used up, so
                        // later selectors' values stay in their columns.
                        lineAppend = lineAppend + '\t';
                        foreach (ParameterValueListDependency valLists in paraList.ParameterValueListDependencies)
                            if (valLists.Selector == s)
                            {
                                if (valLists.Values.Count <= i)
                                    break;

                                lineAppend = lineAppend + GetStringWithoutDelimiterAndNewLine(valLists.Values[i].OriginalStringValue);
                                lineBreak = true;
                                break;
                            }
                    }
                }
                else
                    if (paraList.ParameterValueListDependencies.Count > 0)
                {
                    lineAppend = lineAppend + '\t';
                    if (paraList.ParameterValueListDependencies[0].Values.Count > i)
                    {
                        lineAppend = lineAppend + GetStringWithoutDelimiterAndNewLine(paraList.ParameterValueListDependencies[0].Values[i].OriginalStringValue);
                        lineBreak = true;
                    }
                }
                // A row with no values isn't written; that row is the one that ends the loop.
                if (lineBreak)
                    line.AppendLine(lineAppend);
            }

            // The block already ends with a line break, so WriteLine leaves a blank line after
            // each list.
            fs.WriteLine(line);
        }

        /// <summary>
        /// One type keyword per section, then one block per struct. Struct blocks are transposed:
        /// parameters become columns, and name, type, info and value become rows.
        /// </summary>
        private void WriteParameterStructs(TextWriter fs, StructParameterFileSection fileSection)
        {
            if (!fileSection.IsMultiRecord)
            {
                WriteParameterType(fs, "StructSingleRecord");

                foreach (ParameterStruct paraSet in fileSection.ParameterStruct)
                    WriteSingleRecordParameterStruct(fs, paraSet);
            }
            else
            {
                WriteParameterType(fs, "StructMultiRecord");

                foreach (ParameterStruct paraSet in fileSection.ParameterStruct)
                    WriteMultiRecordParameterStruct(fs, fileSection, paraSet);
            }
        }

        /// <summary>
        /// Example: struct S with info "si" and parameters a (Integer, value 1) and b (String,
        /// value x), both without info, gives "StructName\tS", "ParameterName\t\ta\tb",
        /// "Type\t\tInteger\tString", "Info\tsi\t\t" and "Value\t\t1\tx". The second cell holds the
        /// struct's info in the Info row and stays empty in the others. Only the first dependency's
        /// value is written, and the block ends with a blank line.
        /// </summary>
        private void WriteSingleRecordParameterStruct(TextWriter fs, ParameterStruct paraSet)
        {
            StringBuilder setName = new StringBuilder("StructName");
            StringBuilder nameRow = new StringBuilder("ParameterName");
            StringBuilder typeRow = new StringBuilder("Type");
            StringBuilder infoRow = new StringBuilder("Info");
            StringBuilder valueRow = new StringBuilder("Value");

            setName.Append('\t');
            setName.AppendLine(GetNameWithNamespace(paraSet.Namespace, paraSet.Name));
            nameRow.Append('\t');
            typeRow.Append('\t');
            infoRow.Append('\t');
            infoRow.Append(GetStringWithoutDelimiterAndNewLine(paraSet.InfoString));
            valueRow.Append('\t');

            foreach (Parameter param in paraSet.Parameters)
            {
                nameRow.Append('\t');
                nameRow.Append(GetNameWithNamespace(param.Namespace, param.Name));
                typeRow.Append('\t');
                typeRow.Append(ConvertValueType(param.ValueAutoType, param.ValueType));
                infoRow.Append('\t');
                infoRow.Append(GetStringWithoutDelimiterAndNewLine(param.InfoString));
                valueRow.Append('\t');

                // A parameter without dependencies still gets its tab, so later columns keep their
                // place.
                if (param.ParameterValueDependencies.Count > 0)
                    valueRow.Append(GetStringWithoutDelimiterAndNewLine(param.ParameterValueDependencies[0].Value.OriginalStringValue));
            }
            setName.AppendLine(nameRow.ToString());
            setName.AppendLine(typeRow.ToString());
            setName.AppendLine(infoRow.ToString());
            setName.AppendLine(valueRow.ToString());
            fs.WriteLine(setName);
        }

        /// <summary>
        /// Columns are grouped by selector: for each selector, every parameter that has a
        /// dependency on it gets one column, and the selector's value sits in the SelectorType row
        /// above the first column of its group. Example with String selectors A and B and
        /// parameters p1 and p2 depending on both: "SelectorType\tString\tA\t\tB\t\t" and
        /// "ParameterName\t\tp1\tp2\tp1\tp2".
        /// </summary>
        private void WriteMultiRecordParameterStruct(TextWriter fs, ParameterFileSection fileSection, ParameterStruct paraSet)
        {
            StringBuilder setName = new StringBuilder("StructName");
            StringBuilder typeRow = new StringBuilder("SelectorType");
            StringBuilder nameRow = new StringBuilder("ParameterName");
            StringBuilder infoTypeRow = new StringBuilder("Type");
            StringBuilder infoRow = new StringBuilder("Info");
            StringBuilder valueRow = new StringBuilder("Value");

            setName.Append('\t');
            setName.AppendLine(GetNameWithNamespace(paraSet.Namespace, paraSet.Name));
            // Only the multi-record branch of WriteParameterStructs calls this method, so this
            // check and the one further down hold for those calls.
            if (fileSection.IsMultiRecord)
            {
                typeRow.Append('\t');
                typeRow.Append(SelectorTypeName(fileSection));
                typeRow.Append('\t');
            }
            nameRow.Append('\t');
            infoTypeRow.Append('\t');
            infoRow.Append('\t');
            infoRow.Append(GetStringWithoutDelimiterAndNewLine(paraSet.InfoString));
            valueRow.Append('\t');

            // Only a parameter's first dependency that matches the selector is used; a parameter
            // without one gets no column in that group. A null Value still adds the column but
            // leaves its value cell empty.
            foreach (Selector s in fileSection.Selectors)
            {
                typeRow.Append(GetStringWithoutDelimiterAndNewLine(s.OriginalStringValue));
                foreach (Parameter p in paraSet.Parameters)
                    foreach (ParameterValueDependency dep in p.ParameterValueDependencies)
                        if (dep.Selector == s)
                        {
                            typeRow.Append('\t');
                            nameRow.Append('\t');
                            nameRow.Append(GetNameWithNamespace(p.Namespace, p.Name));
                            infoTypeRow.Append('\t');
                            infoTypeRow.Append(ConvertValueType(p.ValueAutoType, p.ValueType));
                            infoRow.Append('\t');
                            infoRow.Append(GetStringWithoutDelimiterAndNewLine(p.InfoString));
                            valueRow.Append('\t');
                            if (dep.Value == null) break;
                            valueRow.Append(GetStringWithoutDelimiterAndNewLine(dep.Value.OriginalStringValue));
                            break;
                        }
            }
            // The selector rows come right after StructName and before the parameter rows; the
            // DefaultSelector line is left out when selectors come from a control variable.
            if (fileSection.IsMultiRecord)
            {
                setName.AppendLine(typeRow.ToString());
                if (fileSection.SelectorType != EnumSelectorType.ControlVarDep)
                    setName.AppendLine(GetDefaultSelectorLine(fileSection));
            }
            setName.AppendLine(nameRow.ToString());
            setName.AppendLine(infoTypeRow.ToString());
            setName.AppendLine(infoRow.ToString());
            setName.AppendLine(valueRow.ToString());
            fs.WriteLine(setName);
        }

        /// <summary>
        /// Unlike structs, each struct list gets its own type keyword, with blank lines around it
        /// as WriteParameterType writes them.
        /// </summary>
        private void WriteParameterStructLists(TextWriter fs, StructListParameterFileSection fileSection)
        {
            if (!fileSection.IsMultiRecord)
            {
                foreach (ParameterStructList paraSetList in fileSection.ParameterStructList)
                {
                    StartNewParameterType(fs);
                    fs.WriteLine("StructListSingleRecord");
                    fs.WriteLine();
                    WriteSingleRecordParameterStructList(fs, paraSetList);
                }
            }
            else
            {
                foreach (ParameterStructList paraSetList in fileSection.ParameterStructList)
                {
                    StartNewParameterType(fs);
                    fs.WriteLine("StructListMultiRecord");
                    fs.WriteLine();
                    WriteMultiRecordParameterStructList(fs, fileSection, paraSetList);
                }
            }
        }

        /// <summary>
        /// Works like WriteMultiRecordParameterStruct, but each column holds a whole list, so
        /// values run down the column over several rows kept in valueRow. Row 0 starts with
        /// "Values", and row j holds value j of every column. valueCounter is the zero-based cell
        /// index the current column uses; it starts at 2, after the label cell and the cell that
        /// holds the struct info in the Info row.
        /// </summary>
        private void WriteMultiRecordParameterStructList(TextWriter fs, ParameterFileSection fileSection, ParameterStructList paraSetList)
        {
            StringBuilder setName = new StringBuilder("StructName");
            StringBuilder typeRow = new StringBuilder("SelectorType");
            StringBuilder nameRow = new StringBuilder("ParameterName");
            StringBuilder infoTypeRow = new StringBuilder("Type");
            StringBuilder infoRow = new StringBuilder("Info");
            List<StringBuilder> valueRow = new List<StringBuilder>();

            setName.Append('\t');
            setName.AppendLine(GetNameWithNamespace(paraSetList.Namespace, paraSetList.Name));
            if (fileSection.IsMultiRecord)
            {
                typeRow.Append('\t');
                typeRow.Append(SelectorTypeName(fileSection));
                typeRow.Append('\t');
            }
            nameRow.Append('\t');
            infoTypeRow.Append('\t');
            infoRow.Append('\t');
            infoRow.Append(GetStringWithoutDelimiterAndNewLine(paraSetList.InfoString));

            valueRow.Add(new StringBuilder("Values" + '\t'));
            // Example: lists L1 = a, b and L2 = c under one selector give "Values\t\ta\tc" and
            // "\t\tb\t".
            int valueCounter = 2;

            foreach (Selector selector in fileSection.Selectors)
            {
                typeRow.Append(GetStringWithoutDelimiterAndNewLine(selector.OriginalStringValue));
                foreach (ParameterList paraList in paraSetList.ParameterLists)
                    foreach (ParameterValueListDependency dep in paraList.ParameterValueListDependencies)
                    {
                        if (dep.Selector == selector)
                        {
                            typeRow.Append('\t');
                            nameRow.Append('\t');
                            nameRow.Append(GetNameWithNamespace(paraList.Namespace, paraList.Name));
                            infoTypeRow.Append('\t');
                            infoTypeRow.Append(ConvertValueType(paraList.ValueAutoType, paraList.ValueType));
                            infoRow.Append('\t');
                            infoRow.Append(GetStringWithoutDelimiterAndNewLine(paraList.InfoString));

                            if (dep.Values.Count > 0)
                            {
                                valueRow[0].Append('\t');
                                valueRow[0].Append(GetStringWithoutDelimiterAndNewLine(dep.Values[0].OriginalStringValue));
                                for (int j = 1; j < dep.Values.Count; j++)
                                {
                                    // A row first needed by this column is created already padded
                                    // with empty cells for all earlier columns: "\t" plus
                                    // valueCounter - 2 tabs, and the tab below then puts the value
                                    // in cell valueCounter. Example: if the second column
                                    // (valueCounter 3) is the first with two values, the new row
                                    // becomes "\t\t\tv", with the value in cell 3 under the
                                    // column's name.
                                    if (valueRow.Count == j)
                                    {
                                        valueRow.Add(new StringBuilder("\t"));
                                        for (int k = 1; k < valueCounter - 1; k++)
                                            valueRow[j].Append('\t');
                                    }
                                    valueRow[j].Append('\t');
                                    valueRow[j].Append(GetStringWithoutDelimiterAndNewLine(dep.Values[j].OriginalStringValue));
                                }
                            }
                            // Rows below the last value of this list, the first row too when the
                            // list is empty, get an empty cell, so later columns stay aligned.
                            for (int j = dep.Values.Count; j < valueRow.Count; j++)
                            {
                                valueRow[j].Append('\t');
                            }
                            // Counted only for columns that are written, so it stays in step with
                            // the cells of nameRow.
                            valueCounter++;
                        }
                    }
            }
            if (fileSection.IsMultiRecord)
            {
                setName.AppendLine(typeRow.ToString());
                if (fileSection.SelectorType != EnumSelectorType.ControlVarDep)
                    setName.AppendLine(GetDefaultSelectorLine(fileSection));
            }
            setName.AppendLine(nameRow.ToString());
            setName.AppendLine(infoTypeRow.ToString());
            setName.AppendLine(infoRow.ToString());
            foreach (StringBuilder stringBuilder in valueRow)
                setName.AppendLine(stringBuilder.ToString());
            fs.WriteLine(setName);
        }

        /// <summary>
        /// Single-record counterpart: one column per list in list order, with values from the first
        /// dependency only. Each list first adds a tab to every existing row, so rows this list
        /// doesn't reach get an empty cell. A row created later is prefilled with paraIndex + 2
        /// tabs to reach the current column. Example: L1 = a and L2 = b, c give "Values\t\ta\tb"
        /// and "\t\t\tc".
        /// </summary>
        private void WriteSingleRecordParameterStructList(TextWriter fs, ParameterStructList paraSetList)
        {
            StringBuilder setName = new StringBuilder("StructName");
            StringBuilder nameRow = new StringBuilder("ParameterName");
            StringBuilder typeRow = new StringBuilder("Type");
            StringBuilder infoRow = new StringBuilder("Info");
            List<StringBuilder> valueRow = new List<StringBuilder>();

            setName.Append('\t');
            setName.AppendLine(GetNameWithNamespace(paraSetList.Namespace, paraSetList.Name));
            nameRow.Append('\t');
            typeRow.Append('\t');
            infoRow.Append('\t');
            infoRow.Append(GetStringWithoutDelimiterAndNewLine(paraSetList.InfoString));

            valueRow.Add(new StringBuilder("Values" + '\t'));

            for (int paraIndex = 0; paraIndex < paraSetList.ParameterLists.Count; paraIndex++)
            {
                ParameterList paraList = paraSetList.ParameterLists[paraIndex];
                nameRow.Append('\t');
                nameRow.Append(GetNameWithNamespace(paraList.Namespace, paraList.Name));
                typeRow.Append('\t');
                typeRow.Append(ConvertValueType(paraList.ValueAutoType, paraList.ValueType));
                infoRow.Append('\t');
                infoRow.Append(GetStringWithoutDelimiterAndNewLine(paraList.InfoString));

                foreach (StringBuilder s in valueRow)
                    s.Append('\t');

                if (paraList.ParameterValueListDependencies.Count > 0 &&
                     paraList.ParameterValueListDependencies[0].Values.Count > 0)
                    valueRow[0].Append(GetStringWithoutDelimiterAndNewLine(paraList.ParameterValueListDependencies[0].Values[0].OriginalStringValue));
                if (paraList.ParameterValueListDependencies.Count > 0)
                    for (int j = 1; j < paraList.ParameterValueListDependencies[0].Values.Count; j++)
                    {
                        if (valueRow.Count == j)
                            valueRow.Add(new StringBuilder(new string('\t', paraIndex + 2)));
                        valueRow[j].Append(GetStringWithoutDelimiterAndNewLine(paraList.ParameterValueListDependencies[0].Values[j].OriginalStringValue));
                    }
            }
            setName.AppendLine(nameRow.ToString());
            setName.AppendLine(typeRow.ToString());
            setName.AppendLine(infoRow.ToString());
            foreach (StringBuilder stringBuilder in valueRow)
                setName.AppendLine(stringBuilder.ToString());
            fs.WriteLine(setName);
        }

        /// <summary>
        /// Puts the namespace chain in front of the name, outermost first, because each parent is
        /// inserted at the front: namespace B inside A with name x gives "A::B::x". The whole
        /// result is passed through GetStringWithoutDelimiterAndNewLine, so tabs or line breaks in
        /// any part become spaces; a null ns gives just the cleaned name.
        /// </summary>
        internal static string GetNameWithNamespace(INamespace ns, string name)
        {
            StringBuilder sb = new StringBuilder();
            if (ns != null)
            {
                for (INamespace space = ns; space != null; space = space.ParentNamespace)
                {
                    string insertStr = space.Name + "::";
                    sb.Insert(0, insertStr);
                }
            }
            sb.Append(name);
            return GetStringWithoutDelimiterAndNewLine(sb.ToString());
        }

        /// <summary>
        /// Returns the string without valid PAF delimiters and without new line and return sequences.
        /// Coresponding sequences get replaced with space
        /// </summary>
        /// <returns></returns>
        private static string GetStringWithoutDelimiterAndNewLine(string stringValue)
        {
            // Null becomes empty, so a missing text is written as an empty cell.
            if (stringValue == null)
                return string.Empty;

            // Tabs become four spaces and each line break, CR LF, CR or LF, becomes one space so a
            // value can never split a cell or a row.
            return stringValue.Replace("\t", "    ").Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
        }

        /// <summary>
        /// Puts a blank line before and after the keyword, so each section header reads blank line,
        /// keyword, blank line.
        /// </summary>
        private void WriteParameterType(TextWriter fs, string parameterType)
        {
            StartNewParameterType(fs);

            fs.WriteLine(parameterType);
            WriteLinesAfterParameterType(fs);
        }

        private void StartNewParameterType(TextWriter fs)
        {
            fs.WriteLine();
        }

        private void WriteLinesAfterParameterType(TextWriter fs)
        {
            fs.WriteLine();
        }

        /// <summary>
        /// The extra tab after the type name leaves an empty cell under the Info column, so each
        /// selector value lines up with its value cell in the parameter lines. Example, String
        /// selectors A and B: "SelectorType\tString\t\tA\tB".
        /// </summary>
        private static string GetSelectorHeaderForScalarParameters(ParameterFileSection fileSection)
        {
            StringBuilder selectorLineBuilder = new StringBuilder("SelectorType");
            selectorLineBuilder.Append('\t');
            selectorLineBuilder.Append(SelectorTypeName(fileSection));
            selectorLineBuilder.Append('\t');
            foreach (Selector selector in fileSection.Selectors)
            {
                selectorLineBuilder.Append('\t');
                selectorLineBuilder.Append(GetStringWithoutDelimiterAndNewLine(selector.OriginalStringValue));
            }
            return selectorLineBuilder.ToString();
        }

        /// <summary>
        /// With no default selector the line is only the keyword. When the default is a control
        /// variable dependency, the line ends with the tab and no value; otherwise it holds the
        /// default selector's value.
        /// </summary>
        private static string GetDefaultSelectorLine(ParameterFileSection fileSection)
        {
            string line = "DefaultSelector";

            if (fileSection.DefaultSelector == null) return line;

            line = line + '\t';
            if (fileSection.DefaultSelector.CtrlVarDependency == null)
                line = line + GetStringWithoutDelimiterAndNewLine(fileSection.DefaultSelector.Selector.OriginalStringValue);
            return line;
        }

        /// <summary>
        /// Auto-typed values are written as Auto unless ReplaceAutoType is set; then the stored
        /// ValueType is written. Unspec and any value not listed map to Auto even with the flag
        /// set.
        /// </summary>
        private string ConvertValueType(bool autoType, EnumParameterValueType valueType)
        {
            if (autoType && !ReplaceAutoType)
                return "Auto";

            switch (valueType)
            {
                case EnumParameterValueType.Integer:
                    return "Integer";
                case EnumParameterValueType.Float:
                    return "Float";
                case EnumParameterValueType.String:
                    return "String";
                case EnumParameterValueType.Data:
                    return "Data";
                case EnumParameterValueType.Signal:
                    return "Signal";
                case EnumParameterValueType.EnvvarInt:
                    return "EnvvarInt";
                case EnumParameterValueType.EnvvarFloat:
                    return "EnvvarFloat";
                case EnumParameterValueType.EnvvarString:
                    return "EnvvarString";
                case EnumParameterValueType.EnvvarData:
                    return "EnvvarData";
                case EnumParameterValueType.SysvarInt:
                    return "SysvarInt";
                case EnumParameterValueType.SysvarLongLong:
                    return "SysvarLongLong";
                case EnumParameterValueType.SysvarFloat:
                    return "SysvarFloat";
                case EnumParameterValueType.SysvarString:
                    return "SysvarString";
                case EnumParameterValueType.SysvarData:
                    return "SysvarData";
                case EnumParameterValueType.SysvarIntArray:
                    return "SysvarIntArray";
                case EnumParameterValueType.SysvarFloatArray:
                    return "SysvarFloatArray";
                case EnumParameterValueType.Network:
                    return "Network";
                case EnumParameterValueType.Node:
                    return "Node";
                case EnumParameterValueType.Message:
                    return "Message";
                case EnumParameterValueType.FrFrame:
                    return "FrFrame";
                case EnumParameterValueType.PDU:
                    return "PDU";
                case EnumParameterValueType.FrPDU:
                    return "FrPDU";
                case EnumParameterValueType.Unspec:
                    return "Auto";
                default:
                    return "Auto";
            }
        }

        /// <summary>
        /// String and Integer give their names and Unspec gives "-". ControlVarDep gives the
        /// control variable's full name in brackets, e.g. "[A::v]", or an empty string when there
        /// is none; this case reads DefaultSelector, so such a section needs one. Other values give
        /// an empty string.
        /// </summary>
        private static string SelectorTypeName(ParameterFileSection fileSection)
        {
            string seltor = "";
            switch (fileSection.SelectorType)
            {
                case EnumSelectorType.String:
                    seltor = "String";
                    break;
                case EnumSelectorType.Integer:
                    seltor = "Integer";
                    break;
                case EnumSelectorType.ControlVarDep:
                    if (fileSection.DefaultSelector.CtrlVarDependency != null)
                        seltor += "[" + GetNameWithNamespace(fileSection.DefaultSelector.CtrlVarDependency.Namespace, fileSection.DefaultSelector.CtrlVarDependency.Name) + "]";
                    break;
                case EnumSelectorType.Unspec:
                    seltor = "-";
                    break;
            }
            return seltor;
        }

        #endregion

        #endregion
    }
}
