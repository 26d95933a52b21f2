/*
 * Parses tab-separated parameter database text into the ParameterModel, replacing its current
 * database. Reading runs through ReadFromStream, which handles blank lines, a version line and
 * Group lines until it reaches the first record-type line. ReadRecord then repeatedly collects the
 * lines up to the next record-type line and passes them to one of eight record readers, chosen by
 * that record type. The readers create sections, parameters, lists, structs and selectors through
 * ModelObjectFactory under mCurrentGroup, and they resolve names through GetNameAndNamespaces.
 * Most problems are appended to a shared error list, and a read counts as successful only if it
 * added no new errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Vector.OBVETEC.Models.Parameter.Entities;

namespace Vector.OBVETEC.Models.Parameter.Persistency
{
	public class ModelReader
	{
		/// <summary>
		/// Target model; every read replaces its parameter database and fills the new one.
		/// </summary>
		private readonly ParameterModel mModel;
		/// <summary>
		/// Holds the last tab field that ReadVersion examined, whether or not it was accepted.
		/// </summary>
		private string mFileVersion = "";
		/// <summary>
		/// Errors gathered by every read on this instance; nothing here clears it, so
		/// ReadFromStream compares the count before and after a read instead of checking for
		/// emptiness.
		/// </summary>
		private readonly List<string> mErrors = new List<string>();
		/// <summary>
		/// Group that receives the sections of the record being read; ReadFromStream replaces it
		/// when ReadRecord reports a Group line.
		/// </summary>
		private ParameterGroup mCurrentGroup;

		public ModelReader(ParameterModel model)
		{
			mModel = model;
		}

		/// <summary>
		/// Opens the file read-only with FileShare.ReadWrite, so a file that another process holds
		/// open for writing can still be read; FileName is recorded as the model's file name.
		/// </summary>
		public bool LoadParameterDB(string fileName)
		{
			using (var fs = new StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.Default))
			{
				return ReadFromStream(fs, fileName);
			}
		}

		/// <summary>
		/// Null or empty text returns false before the model is touched, so the existing database
		/// stays in place; otherwise the text is converted with the same Encoding.Default that the
		/// reader decodes with, and the model gets an empty file name.
		/// </summary>
		public bool ReadFromString(string content)
		{
			if (string.IsNullOrEmpty(content))
			{
				return false;
			}
			using (var fs = new StreamReader(new MemoryStream(Encoding.Default.GetBytes(content)), Encoding.Default))
			{
				return ReadFromStream(fs, string.Empty);
			}
		}

		/// <summary>
		/// Two phases: a preamble loop up to the first record-type line, then one pass per record.
		/// Any exception thrown anywhere in parsing is swallowed and turns into a false result.
		/// </summary>
		private bool ReadFromStream(StreamReader fs, string fileName)
		{
			try
			{
				// Errors from earlier reads stay in mErrors, so success is judged only by errors
				// added after this point.
				int errorsCount = mErrors.Count;

				//read model
				mModel.FileName = fileName;
				mModel.CreateParameterDB();
				// A group of an earlier read belongs to the replaced database.
				mCurrentGroup = null;
				bool result = true;
				string line;

				//find version line
				string firstRecordType = "";
				int lineNumber = 0;
				// The preamble loop stops early only when a version line is rejected; a file
				// without any version line is still read.
				while (result && (line = fs.ReadLine()) != null)
				{
					lineNumber++;
					if (line.Trim() == "")
					{
						continue;									// ignore blank lines
					}

					if (IsVersion(line))
					{
						result = ReadVersion(line);					// version must be 1.0
					}
					else
					{
						if (IsStartOfGroup(line, out string groupName))
						{
							mCurrentGroup = CreateGroup(groupName);		// create group line
						}
						else if (IsRecordType(line.Trim()))
						{
							if (mCurrentGroup == null)
							{
								mCurrentGroup = CreateGroup(string.Empty, false);
							}
							firstRecordType = line.Trim();
							break;									// jump out if record type found
						}
						else
						{
							// An unknown line before the first record is reported but does not
							// stop the read, so the result becomes false at the end while parsing
							// continues.
							AddError("expecting start of group in line " + lineNumber);
						}
					}
				}

				//read parameter records
				if (result)
				{
					// An empty record type means end of file: ReadRecord returns "" when no
					// further record-type line exists, and a file with no record at all skips this
					// loop.
					while (firstRecordType != "")
					{
						// The record readers add one to this number before each line they see, so
						// their first line is reported as the line after the record-type line.
						int parameterRecordLineNumber = lineNumber;
						ParameterGroup newCurrentGroup = ReadRecord(fs, ref lineNumber, out IList<string> sectionLines, out string nextRecordType);
						// Trailing blank lines before the next record-type line are dropped, so
						// readers do not treat them as content.
						RemoveEmptyStringsFromEnd(sectionLines);

						if (firstRecordType == Constants.ScalarParaSingleRecord)
						{
							ReadScalarSingleRecords(sectionLines, parameterRecordLineNumber);
						}
						else if (firstRecordType == Constants.ScalarListParaSingleRecord)
						{
							ReadScalarListSingleRecords(sectionLines, parameterRecordLineNumber);
						}
						else if (firstRecordType == Constants.StructParaSingleRecord)
						{
							ReadStructSingleRecord(sectionLines, parameterRecordLineNumber);
						}
						else if (firstRecordType == Constants.StructListParaSingleRecord)
						{
							ReadStructListSingleRecord(sectionLines, parameterRecordLineNumber);
						}
						else if (firstRecordType == Constants.ScalarParaMultiRecord)
						{
							ReadScalarMultiRecord(sectionLines, parameterRecordLineNumber);
						}
						else if (firstRecordType == Constants.ScalarListParaMultiRecord)
						{
							ReadScalarListMultiRecord(sectionLines, parameterRecordLineNumber);
						}
						else if (firstRecordType == Constants.StructParaMultiRecord)
						{
							ReadStructMultiRecord(sectionLines, parameterRecordLineNumber);
						}
						else if (firstRecordType == Constants.StructListParaMultiRecord)
						{
							ReadStructListMultiRecord(sectionLines, parameterRecordLineNumber);
						}

						// A Group line found inside this record's lines takes effect only after
						// the record is parsed, so it applies to the records that follow; for
						// example, with "ScalarRecord, row, Group G, StructRecord", the row stays
						// in the old group and the struct goes into G.
						firstRecordType = nextRecordType;

						if (newCurrentGroup != null)
						{
							mCurrentGroup = newCurrentGroup;
						}
					}
				}
				else
				{
					// A rejected version clears the file name and skips the post-processing below.
					mModel.FileName = string.Empty;
					return false;
				}
				// Post-processing runs only after every record has been read, and the dirty flag
				// is reset last so that loading itself does not mark the model as changed.
				mModel.AdjustParameterStructListLengthsForParameterServer();
				mModel.ResetDirtyFlag();
				return mErrors.Count <= errorsCount;
			}
			catch (Exception)
			{
				return false;
			}
		}
		/// <summary>
		/// Returns the live list, not a copy, so later reads keep appending to what the caller
		/// holds.
		/// </summary>
		public List<string> GetReaderErrorStrings()
		{
			return mErrors;
		}

		private void AddError(string msg)
		{
			mErrors.Add(msg);
		}

		/// <summary>
		/// Groups named by a Group line are visible; the overload with the flag is used for the
		/// nameless group that holds records appearing before any Group line.
		/// </summary>
		private ParameterGroup CreateGroup(string groupName)
		{
			return CreateGroup(groupName, true);
		}

		private ParameterGroup CreateGroup(string groupName, bool visible)
		{
			ParameterGroup parGroup = ModelObjectFactory.CreateGroup(mModel.ParameterDB);
			parGroup.Name = groupName;
			parGroup.Visible = visible;
			return parGroup;
		}

		/// <summary>
		/// Checks each tab field after the first and accepts as soon as one field reads "1.0" or
		/// "1"; "1" passes because "1" + ".0" equals "1.0". For "Hdr\t2.0\t1.0", the second field
		/// marks an invalid format but the third is accepted. Empty fields are skipped, so a line
		/// with no non-empty field gets the "could not be determined" error instead of the "not
		/// 1.0" error.
		/// </summary>
		private bool ReadVersion(string line)
		{
			string[] strings = line.Split('\t');
			bool versionWithInvalidFormatFound = false;

			mFileVersion = "";
			try
			{
				for (int i = 1; i < strings.Length; i++)
				{
					mFileVersion = strings[i];
					if (mFileVersion == "1.0" || mFileVersion + ".0" == "1.0")
					{
						return true;
					}
					if (mFileVersion != "")
					{
						versionWithInvalidFormatFound = true;
					}
				}
				if (versionWithInvalidFormatFound)
				{
					AddError("Cannot read the parameter file, because the version is not 1.0");
				}
				else
				{
					AddError("Cannot read the parameter file, because the file version could not be determined.");
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Reads rows of the form name, type, info, value, one parameter per row. Rows are only
		/// taken after the header line; non-blank rows before it are each reported, but reading
		/// goes on.
		/// </summary>
		private void ReadScalarSingleRecords(IEnumerable<string> lines, int lineNumber)
		{
			bool headerLineFound = false;
			ScalarParameterFileSection section = null;

			foreach (string line in lines)
			{
				lineNumber++;
				if (line.StartsWith("Name\tType\tInfo\tValue"))
				{
					headerLineFound = true;
					continue;
				}
				if (line == "")
				{
					continue;
				}

				string[] strings = GetSplittedLine(line);
				int numOfTokens = strings.Count();
				if (numOfTokens == 0)
				{
					continue;
				}
				if (!headerLineFound)
				{
					if (!String.IsNullOrWhiteSpace(line))
					{
						AddError("did not find correct header for " + Constants.ScalarParaSingleRecord
								 + " in line " + lineNumber);
					}
					continue;
				}

				// The section is created lazily, so a record with only a header adds no section to
				// the group.
				if (section == null)
				{
					section = ModelObjectFactory.CreateScalarParameterFileSection(mCurrentGroup, false);
				}
				Entities.Parameter para = ModelObjectFactory.CreateParameter(section);

				string nameString = numOfTokens > 0 ? strings[0] : "";
				string typeString = numOfTokens > 1 ? strings[1] : "";
				string infoString = numOfTokens > 2 ? strings[2] : "";
				string valueString = numOfTokens > 3 ? strings[3] : "";

				GetNameAndNamespaces(nameString, out Namespace ns, out string name);
				para.Namespace = ns;
				para.Name = name;
				// "Auto" skips the type lookup. Any other text goes through GetValidValueType,
				// which turns an unknown type into String with the auto flag set and reports an
				// error.
				para.ValueAutoType = typeString.Trim() == "Auto";
				if (!para.ValueAutoType)
				{
					para.ValueType = GetValidValueType(typeString, lineNumber, out bool autoValueType);
					para.ValueAutoType = autoValueType;
				}
				para.InfoString = GetInfoStringConsiderDelimiter(infoString);
				// Empty values are stored only for auto-typed or String parameters, so an empty
				// cell on an Integer parameter leaves its value unset, while on a String parameter
				// it sets an empty string.
				if (valueString != "" || para.ValueAutoType || para.ValueType == EnumParameterValueType.String)
				{
					ParameterValueConvert.SetValue(para, valueString);
				}
			}
		}


		/// <summary>
		/// A row with a non-empty type column starts a new list and gives its first value;
		/// following rows with an empty type column each add the next value from the fourth column.
		/// For example, "L\tInteger\t\t1", "\t\t\t2", "\t\t\t" collects [1, 2, ""], which is
		/// trimmed to [1, 2] before it is stored.
		/// </summary>
		private void ReadScalarListSingleRecords(IEnumerable<string> lines, int lineNumber)
		{
			ParameterList paraList = null;
			bool headerLineFound = false;
			bool ignoreRestOfRecord = false;
			ScalarListParameterFileSection section = null;
			IList<string> valuesList = null;

			foreach (string line in lines)
			{
				lineNumber++;
				if (ignoreRestOfRecord || line == "")
				{
					continue;
				}
				if (line.StartsWith("Name\tType\tInfo\tValues"))
				{
					headerLineFound = true;
					continue;
				}

				string[] strings = GetSplittedLine(line);
				int numOfTokens = strings.Count();
				if (numOfTokens == 0)
				{
					continue;
				}
				// Unlike the scalar reader, a missing header here discards the remainder of the
				// record after the first error.
				if (!headerLineFound)
				{
					if (!String.IsNullOrWhiteSpace(line))
					{
						AddError("did not find correct header for ReadScalarListSingleRecord in line " + lineNumber);
						ignoreRestOfRecord = true;
					}
					continue;
				}

				if (strings[1] != "")
				{
					if (section == null)
					{
						section = ModelObjectFactory.CreateScalarListParameterFileSection(mCurrentGroup, false);
					}
					// Before the next list begins, the values collected for the previous list are
					// written at indexes 0..n-1, and its declared type is pushed onto the values
					// of its first dependency.
					if (valuesList != null)
					{
						RemoveEmptyStringsFromEnd(valuesList);
						for (int i = 0; i < valuesList.Count; i++)
						{
							ParameterValueConvert.SetOriginalStringValue(paraList, i, null, valuesList[i]);
						}
						EnumParameterValueType valueType = paraList.ValueType;
						if (paraList.GetParameterValueListDependencies.Any())
						{
							foreach (ParameterValue parValue in paraList.GetParameterValueListDependencies[0].GetValues)
							{
								ParameterValueConvert.SetSpecificParameterType(parValue, valueType);
							}
						}
					}
					paraList = ModelObjectFactory.CreateParameterList(section);
					valuesList = new List<string>();

					string nameString = numOfTokens > 0 ? strings[0] : "";
					string typeString = numOfTokens > 1 ? strings[1] : "";
					string infoString = numOfTokens > 2 ? strings[2] : "";
					string valueString = numOfTokens > 3 ? strings[3] : "";

					GetNameAndNamespaces(nameString, out Namespace ns, out string name);
					paraList.Namespace = ns;
					paraList.Name = name;
					paraList.ValueAutoType = typeString.Trim() == "Auto";
					if (!paraList.ValueAutoType)
					{
						paraList.ValueType = GetValidValueType(typeString, lineNumber, out bool autoValueType);
						paraList.ValueAutoType = autoValueType;
					}
					paraList.InfoString = GetInfoStringConsiderDelimiter(infoString);
					valuesList.Add(valueString);
				}
				else if (valuesList != null)
				{
					valuesList.Add(numOfTokens > 3 ? strings[3] : "");
				}
				else
				{
					// A continuation row that comes before any named list has no list to belong
					// to.
					AddError("cannot find parameter name in line " + lineNumber);
				}
			}

			// Flushes the last list, because only the start of a following list triggers the flush
			// inside the loop.
			if (valuesList != null)
			{
				RemoveEmptyStringsFromEnd(valuesList);
				for (int i = 0; i < valuesList.Count; i++)
				{
					ParameterValueConvert.SetOriginalStringValue(paraList, i, null, valuesList[i]);
				}
				EnumParameterValueType valueType = paraList.ValueType;
				if (paraList.GetParameterValueListDependencies.Any())
				{
					foreach (ParameterValue parValue in paraList.GetParameterValueListDependencies[0].GetValues)
					{
						ParameterValueConvert.SetSpecificParameterType(parValue, valueType);
					}
				}
			}
		}

		/// <summary>
		/// Collects the keyed rows StructName, ParameterName, Type, Info and Value. The first
		/// column is the key, the second belongs to the struct, and each later column describes one
		/// member. Members are built only after all lines have been seen, so the rows may appear in
		/// any order after StructName.
		/// </summary>
		private void ReadStructSingleRecord(IEnumerable<string> lines, int lineNumber)
		{
			ParameterStruct paraStruct = null;
			string[] paraNamesLine = null;
			List<string> paraTypesLine = null;
			string[] infoStringsLine = null;
			string[] valuesLine = null;
			bool ignoreRestOfRecord = false;
			int paraTypesLineNumber = lineNumber;

			foreach (string line in lines)
			{
				lineNumber++;
				if (ignoreRestOfRecord || line == "")
				{
					continue;
				}

				string[] strings = GetSplittedLine(line);
				int numOfTokens = strings.Count();
				if (numOfTokens == 0)
				{
					continue;
				}

				// StructName creates a new section and struct in the current group; rows before
				// it, other than blank ones, report an error and discard the rest of the record.
				if (strings[0] == "StructName")
				{
					StructParameterFileSection section = ModelObjectFactory.CreateStructParameterFileSection(mCurrentGroup, false);
					paraStruct = ModelObjectFactory.CreateParameterStruct(section);
					GetNameAndNamespaces(numOfTokens > 1 ? strings[1] : string.Empty, out Namespace ns, out string name);
					paraStruct.Namespace = ns;
					paraStruct.Name = name;
				}
				else if (paraStruct == null)
				{
					if (!String.IsNullOrWhiteSpace(line))
					{
						AddError("did not find a parameter set name in line " + lineNumber);
						ignoreRestOfRecord = true;
					}
					continue;
				}
				else if (strings[0] == "ParameterName")
				{
					paraNamesLine = strings;
				}
				else if (strings[0] == "Type")
				{
					paraTypesLine = strings.ToList();
					// Type errors for members are reported against the Type row's line, because
					// that row defines which members exist.
					paraTypesLineNumber = lineNumber;
				}
				else if (strings[0] == "Info")
				{
					infoStringsLine = strings;
				}
				else if (strings[0] == "Value")
				{
					valuesLine = strings;
				}
			}

			if (paraStruct != null)
			{
				AddParameterToSingleRecordParameterStruct(paraStruct, paraNamesLine, paraTypesLine, infoStringsLine, valuesLine, paraTypesLineNumber);
			}
		}

		/// <summary>
		/// The member count comes from the Type row after its trailing empty cells are removed. For
		/// example, "Type\t\tInteger\tString\t\t" gives 4 entries, so members are built from
		/// columns 2 and 3. Without a Type row the count is 0 and no member is created, although
		/// the Info row's second cell still becomes the struct's info.
		/// </summary>
		private void AddParameterToSingleRecordParameterStruct(
			ParameterStruct paraStruct, string[] paraNamesLine, IList<string> valueTypesLine, IList<string> infoStringsLine,
			IList<string> valuesLine, int paraTypesLineNumber)
		{
			RemoveEmptyStringsFromEnd(valueTypesLine);
			int valueTypesLineCount = valueTypesLine != null ? valueTypesLine.Count : 0;
			int infoStringsLineCount = infoStringsLine != null ? infoStringsLine.Count : 0;
			int valuesLineCount = valuesLine != null ? valuesLine.Count : 0;

			if (infoStringsLineCount > 1)
			{
				paraStruct.InfoString = GetInfoStringConsiderDelimiter(infoStringsLine[1]);
			}

			for (int i = 2; i < valueTypesLineCount; i++)
			{
				Entities.Parameter para = ModelObjectFactory.CreateParameter(paraStruct);
				string nameString = valueTypesLineCount > i && paraNamesLine != null ? paraNamesLine[i] : "";
				// The value-present rule matches the scalar reader: an empty cell is stored only
				// for auto-typed or String members.
				string valueTypeString = valueTypesLineCount > i && valueTypesLine != null ? valueTypesLine[i].Trim() : "Auto";
				string infoString = infoStringsLineCount > i && infoStringsLine != null ? infoStringsLine[i] : "";
				string valueString = valuesLineCount > i && valuesLine != null ? valuesLine[i] : "";
				GetNameAndNamespaces(nameString, out Namespace ns, out string name);
				para.Namespace = ns;
				para.Name = name;
				para.ValueAutoType = valueTypeString == "Auto";
				if (!para.ValueAutoType)
				{
					para.ValueType = GetValidValueType(valueTypeString, paraTypesLineNumber, out bool autoValueType);
					para.ValueAutoType = autoValueType;
				}
				para.InfoString = GetInfoStringConsiderDelimiter(infoString);
				if (valueString != "" || para.ValueAutoType || para.ValueType == EnumParameterValueType.String)
				{
					ParameterValueConvert.SetValue(para, valueString);
				}
			}
		}

		/// <summary>
		/// Works like the single struct reader, except that every row that is not a keyword, and
		/// every Value or Values row, is kept as one list entry. The entry's position among those
		/// rows becomes the index in each member list.
		/// </summary>
		private void ReadStructListSingleRecord(IList<string> lines, int lineNumber)
		{
			ParameterStructList paraStructList = null;
			string[] paraNamesLine = null;
			List<string> paraTypesLine = null;
			string[] infoStringsLine = null;
			List<string[]> valuesLines = new List<string[]>();
			bool ignoreRestOfRecord = false;
			int paraTypesLineNumber = lineNumber;

			foreach (string line in lines)
			{
				lineNumber++;
				if (ignoreRestOfRecord || line == "")
				{
					continue;
				}

				string[] strings = GetSplittedLine(line);
				int numOfTokens = strings.Count();
				if (numOfTokens == 0)
				{
					continue;
				}

				if (strings[0] == "StructName")
				{
					StructListParameterFileSection section = ModelObjectFactory.CreateStructListParameterFileSection(mCurrentGroup, false);
					paraStructList = ModelObjectFactory.CreateParameterStructList(section);
					GetNameAndNamespaces(numOfTokens > 1 ? strings[1] : string.Empty, out Namespace ns, out string name);
					paraStructList.Namespace = ns;
					paraStructList.Name = name;
				}
				else if (paraStructList == null)
				{
					if (!String.IsNullOrWhiteSpace(line))
					{
						AddError("did not find a parameter set list name in line " + lineNumber);
						ignoreRestOfRecord = true;
					}
					continue;
				}
				else if (strings[0] == "ParameterName")
				{
					paraNamesLine = strings;
				}
				else if (strings[0] == "Type")
				{
					paraTypesLine = strings.ToList();
					paraTypesLineNumber = lineNumber;
				}
				else if (strings[0] == "Info")
				{
					infoStringsLine = strings;
				}
				else if (strings[0] == "Values" || strings[0] == "Value")
				{
					valuesLines.Add(strings);
				}
				else
				{
					valuesLines.Add(strings);
				}
			}

			if (paraStructList != null)
			{
				AddParameterToSingleRecordParameterStructList(paraStructList, paraNamesLine, paraTypesLine, infoStringsLine, valuesLines, paraTypesLineNumber);
			}
		}

		/// <summary>
		/// Each column from index 2 of the trimmed Type row becomes one parameter list. Value row j
		/// gives the list element at index j, and only non-empty cells are stored. For example,
		/// column 2 holding "5", "" and "7" in three rows sets indexes 0 and 2.
		/// </summary>
		private void AddParameterToSingleRecordParameterStructList(
			ParameterStructList paraStructList, string[] paraNamesLine, IList<string> valueTypesLine, IList<string> infoStringsLine,
			IList<string[]> valuesLines, int paraTypesLineNumber)
		{
			RemoveEmptyStringsFromEnd(valueTypesLine);
			int valueTypesLineCount = valueTypesLine != null ? valueTypesLine.Count : 0;
			int infoStringsLineCount = infoStringsLine != null ? infoStringsLine.Count : 0;
			List<int> valuesLinesCounts = new List<int>();
			for (int j = 0; j < valuesLines.Count; j++)
			{
				valuesLinesCounts.Add(valuesLines.Count() >= j ? valuesLines[j].Length : 0);
			}

			if (infoStringsLineCount > 1)
			{
				paraStructList.InfoString = GetInfoStringConsiderDelimiter(infoStringsLine[1]);
			}

			for (int i = 2; i < valueTypesLineCount; i++)
			{
				ParameterList paraList = ModelObjectFactory.CreateParameterList(paraStructList);
				string nameString = valueTypesLineCount > i && paraNamesLine != null ? paraNamesLine[i] : "";
				GetNameAndNamespaces(nameString, out Namespace ns, out string name);
				paraList.Namespace = ns;
				paraList.Name = name;
				if (valueTypesLineCount > i)
				{
					paraList.ValueAutoType = valueTypesLine[i].Trim() == "Auto";
					if (!paraList.ValueAutoType)
					{
						paraList.ValueType = GetValidValueType(valueTypesLine[i], paraTypesLineNumber, out bool autoValueType);
						paraList.ValueAutoType = autoValueType;
					}
				}
				if (infoStringsLineCount > i)
				{
					paraList.InfoString = GetInfoStringConsiderDelimiter(infoStringsLine[i]);
				}

				for (int j = 0; j < valuesLines.Count; j++)
				{
					string[] valuesList = valuesLines[j];
					if (valuesLinesCounts[j] > i && valuesList[i] != "")
					{
						ParameterValueConvert.SetOriginalStringValue(paraList, j, null, valuesList[i]);
					}
				}

				// Values are first stored as original strings and then given the list's declared
				// type, but only the first dependency's values are retyped here.
				EnumParameterValueType valueType = paraList.ValueType;
				if (paraList.GetParameterValueListDependencies.Any())
				{
					foreach (ParameterValue parValue in paraList.GetParameterValueListDependencies[0].GetValues)
					{
						ParameterValueConvert.SetSpecificParameterType(parValue, valueType);
					}
				}
			}
		}


		/// <summary>
		/// Multi-record variant of the scalar reader. After the header, a SelectorType row defines
		/// the selector columns, an optional DefaultSelector row chooses one of them, and each
		/// other row is a parameter whose value cells from the fourth column onward map to the
		/// selectors by position.
		/// </summary>
		private void ReadScalarMultiRecord(IEnumerable<string> lines, int lineNumber)
		{
			bool headerLineFound = false;
			ScalarParameterFileSection section = null;
			foreach (string line in lines)
			{
				lineNumber++;
				if (line.StartsWith("Name\tType\tInfo\tValue"))
				{
					headerLineFound = true;
					continue;
				}
				if (line == "")
				{
					continue;
				}

				string[] strings = GetSplittedLine(line);
				int numOfTokens = strings.Count();
				if (numOfTokens == 0)
				{
					continue;
				}
				if (!headerLineFound)
				{
					if (!String.IsNullOrWhiteSpace(line))
					{
						AddError("did not find correct header for " + Constants.ScalarParaMultiRecord
								 + " in line " + lineNumber);
					}
					continue;
				}

				if (section == null)
				{
					// The true flag marks the section as multi-record, which the struct helpers
					// below read back through IsMultiRecord.
					section = ModelObjectFactory.CreateScalarParameterFileSection(mCurrentGroup, true);
				}

				if (line.StartsWith("SelectorType"))
				{
					ReadSelectorForScalar(section, line, lineNumber);
				}
				else if (line.StartsWith("DefaultSelector"))
				{
					if (numOfTokens > 1)
					{
						string defSelStr = strings[1].Trim();
						GetDefaultSelector(section, defSelStr);
					}
				}
				else
				{
					Entities.Parameter para = ModelObjectFactory.CreateParameter(section);

					string nameString = numOfTokens > 0 ? strings[0] : "";
					string typeString = numOfTokens > 1 ? strings[1] : "";
					string infoString = numOfTokens > 2 ? strings[2] : "";
					var valuesString = new List<string>();
					if (numOfTokens > 3)
					{
						for (int i = 3; i < numOfTokens; i++)
						{
							valuesString.Add(strings[i]);
						}
					}

					GetNameAndNamespaces(nameString, out Namespace ns, out string name);
					para.Namespace = ns;
					para.Name = name;
					para.ValueAutoType = typeString.Trim() == "Auto";
					if (!para.ValueAutoType)
					{
						para.ValueType = GetValidValueType(typeString, lineNumber, out bool autoValueType);
						para.ValueAutoType = autoValueType;
					}
					para.InfoString = GetInfoStringConsiderDelimiter(infoString);
					int index = 0;
					foreach (string valueString in valuesString)
					{
						if (valueString != "" || para.ValueAutoType || para.ValueType == EnumParameterValueType.String)
						{
							// A value beyond the known selectors creates the missing selectors up
							// to its position and is stored on the last of them. For example, with
							// 2 selectors, a non-empty value at position 4 creates selectors 2, 3
							// and 4 and sets the value on selector 4. Empty cells beyond the known
							// selectors create nothing.
							if (section.Selectors.Count > index)
							{
								ParameterValueConvert.SetValue(para, valueString, section.Selectors[index]);
							}
							else if (valueString != "") //create new selectors
							{
								int selCount = section.Selectors.Count;
								Selector newSel = null;
								for (int selIndex = selCount; selIndex <= index; selIndex++)
								{
									newSel = ModelObjectFactory.CreateSelector(section, selIndex);
								}
								if (newSel != null)
								{
									ParameterValueConvert.SetValue(para, valueString, newSel);
								}
							}
						}
						index++;
					}
				}
			}
		}

		/// <summary>
		/// Multi-record variant of the scalar list reader. Each selector collects its own column of
		/// values, one per row of the current list, and the collected values are written when the
		/// next list starts or the record ends.
		/// </summary>
		private void ReadScalarListMultiRecord(IEnumerable<string> lines, int lineNumber)
		{
			bool headerLineFound = false;
			ScalarListParameterFileSection section = null;
			ParameterList paraList = null;
			int valuesCounter = 0;
			Dictionary<Selector, List<string>> mapSelector2Values = null;

			foreach (string line in lines)
			{
				lineNumber++;
				if (line.StartsWith("Name\tType\tInfo\tValues"))
				{
					headerLineFound = true;
					continue;
				}
				if (line == "")
				{
					continue;
				}

				string[] strings = GetSplittedLine(line);
				int numOfTokens = strings.Count();
				if (numOfTokens == 0)
				{
					continue;
				}
				if (!headerLineFound)
				{
					if (!String.IsNullOrWhiteSpace(line))
					{
						AddError("did not find correct header for " + Constants.ScalarListParaMultiRecord + " in line " + lineNumber);
					}
					continue;
				}

				if (section == null)
				{
					section = ModelObjectFactory.CreateScalarListParameterFileSection(mCurrentGroup, true);
				}

				if (line.StartsWith("SelectorType"))
				{
					ReadSelectorForScalar(section, line, lineNumber);
				}
				else if (line.StartsWith("DefaultSelector"))
				{
					if (numOfTokens > 1)
					{
						string defSelStr = strings[1].Trim();
						GetDefaultSelector(section, defSelStr);
					}
				}
				else
				{
					// A non-empty type column starts a new list and also provides that list's
					// first row of values; the previous list is written out first.
					if (strings[1] != "")
					{
						if (mapSelector2Values != null) //if there is already a values list
						{
							SetValuesForScalarListMultiParameter(paraList, mapSelector2Values);
						}
						paraList = ModelObjectFactory.CreateParameterList(section);
						// The map is prefilled with every existing selector, so each one gets a
						// column even if all its cells are empty.
						mapSelector2Values = new Dictionary<Selector, List<string>>();
						foreach (Selector sel in section.Selectors)
						{
							mapSelector2Values[sel] = new List<string>();
						}
						string nameString = numOfTokens > 0 ? strings[0] : "";
						string typeString = numOfTokens > 1 ? strings[1] : "";
						string infoString = numOfTokens > 2 ? strings[2] : "";
						GetNameAndNamespaces(nameString, out Namespace ns, out string name);
						paraList.Namespace = ns;
						paraList.Name = name;
						paraList.ValueAutoType = typeString.Trim() == "Auto";
						if (!paraList.ValueAutoType)
						{
							paraList.ValueType = GetValidValueType(typeString, lineNumber, out bool autoValueType);
							paraList.ValueAutoType = autoValueType;
						}
						paraList.InfoString = GetInfoStringConsiderDelimiter(infoString);
						// Counts the value rows already read for the current list, so that
						// selectors created later can be padded to the same row position.
						valuesCounter = 0;
					}
					var valuesString = new List<string>();
					if (numOfTokens > 3)
					{
						for (int i = 3; i < numOfTokens; i++)
						{
							valuesString.Add(strings[i]);
						}
					}

					if (mapSelector2Values != null)
					{
						int index = 0;
						foreach (string valueString in valuesString)
						{
							if (section.Selectors.Count > index)
							{
								mapSelector2Values[section.Selectors[index]].Add(valueString);
							}
							else if (valueString != "") //create new selectors
							{
								Selector newSel = null;
								int selCount = section.Selectors.Count;
								// A selector created on a later row is padded with one empty
								// string per earlier row, so its value lands at the row index. For
								// example, on the third row (valuesCounter 2) it gets ["", ""] and
								// then the value, which ends up at index 2.
								for (int selIndex = selCount; selIndex <= index; selIndex++)
								{
									newSel = ModelObjectFactory.CreateSelector(section, selIndex);
									mapSelector2Values[newSel] = new List<string>();
									for (int i = 0; i < valuesCounter; i++)
									{
										mapSelector2Values[newSel].Add("");
									}
								}
								if (newSel != null)
								{
									mapSelector2Values[newSel].Add(valueString);
								}
							}
							index++;
						}
						valuesCounter++;
					}
				}
			}
			if (mapSelector2Values != null)
			{
				SetValuesForScalarListMultiParameter(paraList, mapSelector2Values);
			}
		}

		/// <summary>
		/// For each selector, trailing empty values are removed and the rest are stored by row
		/// index. Every dependency's values are then retyped to the list's declared type, not only
		/// the first dependency's.
		/// </summary>
		private static void SetValuesForScalarListMultiParameter(ParameterList paraList, Dictionary<Selector, List<string>> mapSelector2Values)
		{
			foreach (var selectorValue in mapSelector2Values.Keys)
			{
				RemoveEmptyStringsFromEnd(mapSelector2Values[selectorValue]);
				for (int i = 0; i < mapSelector2Values[selectorValue].Count; i++)
				{
					ParameterValueConvert.SetOriginalStringValue(paraList, i, selectorValue, mapSelector2Values[selectorValue][i]);
				}
			}
			EnumParameterValueType valueType = paraList.ValueType;
			foreach (IParameterValueDependency paraValueListDependcy in paraList.GetParameterValueListDependencies)
			{
				foreach (ParameterValue parValue in paraValueListDependcy.GetValues)
				{
					ParameterValueConvert.SetSpecificParameterType(parValue, valueType);
				}
			}
		}


		/// <summary>
		/// Multi-record variant of the struct reader. SelectorType and DefaultSelector rows are
		/// handled before the other keyed rows, and the other keyed rows are rejected until at
		/// least one selector exists, so SelectorType must come before ParameterName, Type, Info
		/// and Value.
		/// </summary>
		private void ReadStructMultiRecord(IEnumerable<string> lines, int lineNumber)
		{
			ParameterStruct paraStruct = null;
			string[] paraNamesLine = null;
			List<string> paraTypesLine = null;
			string[] infoStringsLine = null;
			string[] valuesLine = null;
			bool ignoreRestOfRecord = false;
			int paraNamesLineNumber = lineNumber;
			int paraTypesLineNumber = lineNumber;
			StructParameterFileSection section = null;

			foreach (string line in lines)
			{
				lineNumber++;
				if (ignoreRestOfRecord || line == "")
				{
					continue;
				}

				string[] strings = GetSplittedLine(line);
				int numOfTokens = strings.Count();
				if (numOfTokens == 0)
				{
					continue;
				}

				if (strings[0] == "StructName")
				{
					section = ModelObjectFactory.CreateStructParameterFileSection(mCurrentGroup, true);
					paraStruct = ModelObjectFactory.CreateParameterStruct(section);
					GetNameAndNamespaces(numOfTokens > 1 ? strings[1] : string.Empty, out Namespace ns, out string name);
					paraStruct.Namespace = ns;
					paraStruct.Name = name;
				}
				else if (strings[0] == "SelectorType")
				{
					ReadSelectorForStruct(section, line, lineNumber);
				}
				else if (strings[0] == "DefaultSelector")
				{
					if (numOfTokens > 1)
					{
						string defSelStr = strings[1].Trim();
						GetDefaultSelector(section, defSelStr);
					}
				}
				else if (paraStruct == null)
				{
					if (!String.IsNullOrWhiteSpace(line))
					{
						AddError("did not find a parameter set name in line " + lineNumber);
						ignoreRestOfRecord = true;
					}
					continue;
				}
				else if (!section.Selectors.Any())
				{
					AddError("did not find a selector in line " + lineNumber);
					ignoreRestOfRecord = true;
					continue;
				}
				else if (strings[0] == "ParameterName")
				{
					paraNamesLine = strings;
					paraNamesLineNumber = lineNumber;
				}
				else if (strings[0] == "Type")
				{
					paraTypesLine = strings.ToList();
					paraTypesLineNumber = lineNumber;
				}
				else if (strings[0] == "Info")
				{
					infoStringsLine = strings;
				}
				else if (strings[0] == "Value")
				{
					valuesLine = strings;
				}
			}

			if (paraStruct != null)
			{
				AddParameterToMultiRecordParameterStruct(section, paraStruct, paraNamesLine, paraTypesLine, infoStringsLine, valuesLine,
					paraNamesLineNumber, paraTypesLineNumber);
			}
		}


		/// <summary>
		/// The member columns, from index 2 of the trimmed Type row, are split into equal
		/// consecutive blocks, one per selector. The first block creates the members with type and
		/// info, and each later block looks members up by name and namespace and only adds values
		/// for its selector.
		/// </summary>
		private void AddParameterToMultiRecordParameterStruct(
			ParameterFileSection fileSection, ParameterStruct paraStruct, IList<string> paraNamesLine, IList<string> valueTypesLine, IList<string> infoStringsLine,
			IList<string> valuesLine, int paraNamesLineNumber, int paraTypesLineNumber)
		{
			RemoveEmptyStringsFromEnd(valueTypesLine);
			int valueTypesLineCount = valueTypesLine != null ? valueTypesLine.Count : 0;
			int infoStringsLineCount = infoStringsLine != null ? infoStringsLine.Count : 0;
			int valuesLineCount = valuesLine != null ? valuesLine.Count : 0;
			Dictionary<Selector, List<string>> mapSelector2Values = new Dictionary<Selector, List<string>>();

			if (infoStringsLineCount > 1)
			{
				paraStruct.InfoString = GetInfoStringConsiderDelimiter(infoStringsLine[1]);
			}

			int selectorCount = fileSection.IsMultiRecord ? fileSection.Selectors.Count : 1;
			// Example: 8 Type entries and 3 selectors give (8-2)/3 = 2 columns each, so selector 0
			// uses columns 2-3, selector 1 columns 4-5 and selector 2 columns 6-7. With 7 entries,
			// 5/3 truncates to 1 while the real quotient is not whole, so the error is reported
			// and each selector gets one column.
			int columnCount = (valueTypesLineCount - 2) / selectorCount;
			if (columnCount != (valueTypesLineCount - 2.0) / selectorCount)
			{
				AddError("for each selector the same parameter must be defined. Line: " + paraNamesLineNumber);
			}

			int colCounter = 0;
			foreach (Selector selector in fileSection.Selectors)
			{
				List<string> paraNames = new List<string>();
				mapSelector2Values.Add(selector, paraNames);
				for (int i = colCounter * columnCount + 2; i < colCounter * columnCount + columnCount + 2; i++)
				{
					if (paraNamesLine != null)
					{
						string nameString = valueTypesLineCount > i ? paraNamesLine[i] : "";
						GetNameAndNamespaces(nameString, out Namespace ns, out string name);
						paraNames.Add(nameString);

						Entities.Parameter para = null;
						if (colCounter == 0) //create parameters
						{
							para = ModelObjectFactory.CreateParameter(paraStruct);
							para.Namespace = ns;
							para.Name = name;
							if (valueTypesLine != null && valueTypesLineCount > i)
							{
								para.ValueAutoType = valueTypesLine[i].Trim() == "Auto";
								if (!para.ValueAutoType)
								{
									para.ValueType = GetValidValueType(valueTypesLine[i], paraTypesLineNumber, out bool autoValueType);
									para.ValueAutoType = autoValueType;
								}
							}
							if (infoStringsLine != null && infoStringsLineCount > i)
							{
								para.InfoString = GetInfoStringConsiderDelimiter(infoStringsLine[i]);
							}
						}
						else //find parameters
						{
							// The namespace is compared with ==. GetNameAndNamespaces hands out
							// the already existing Namespace object for a path it has seen, so the
							// same name path in a later block finds the member created by the
							// first block.
							foreach (Entities.Parameter p in paraStruct.Parameters)
							{
								if (p.Name == name && p.Namespace as Namespace == ns)
								{
									para = p;
									break;
								}
							}
						}
						if (para != null && valuesLine != null && valuesLineCount > i && 
							(valuesLine[i] != "" || para.ValueAutoType || para.ValueType == EnumParameterValueType.String))
						{
							ParameterValueConvert.SetValue(para, valuesLine[i], selector);
						}
					}
				}
				colCounter++;
			}
			// Compares the number of names gathered for each selector with the first selector's
			// count and reports a mismatch using the selector's original string.
			List<string> paraNames0 = null;
			foreach (var keyValuePair in mapSelector2Values)
			{
				if (paraNames0 == null)
				{
					paraNames0 = keyValuePair.Value;
				}
				else if (keyValuePair.Value.Count != paraNames0.Count)
				{
					AddError("All parameters have to be defined for all selectors. Error in definition of " + keyValuePair.Key.OriginalStringValue);
				}
			}
		}


		/// <summary>
		/// Multi-record variant of the struct list reader. Keyword handling and ordering rules
		/// follow the struct reader, and every row that is not a keyword, like each Value or Values
		/// row, becomes one list entry.
		/// </summary>
		private void ReadStructListMultiRecord(IEnumerable<string> lines, int lineNumber)
		{
			ParameterStructList paraStructList = null;
			string[] paraNamesLine = null;
			List<string> paraTypesLine = null;
			string[] infoStringsLine = null;
			List<string[]> valuesLines = new List<string[]>();
			bool ignoreRestOfRecord = false;
			int paraNamesLineNumber = lineNumber;
			int paraTypesLineNumber = lineNumber;
			StructListParameterFileSection section = null;

			foreach (string line in lines)
			{
				lineNumber++;
				if (ignoreRestOfRecord || line == "")
				{
					continue;
				}

				string[] strings = GetSplittedLine(line);
				int numOfTokens = strings.Count();
				if (numOfTokens == 0)
				{
					continue;
				}

				if (strings[0] == "StructName")
				{
					section = ModelObjectFactory.CreateStructListParameterFileSection(mCurrentGroup, true);
					paraStructList = ModelObjectFactory.CreateParameterStructList(section);
					GetNameAndNamespaces(numOfTokens > 1 ? strings[1] : string.Empty, out Namespace ns, out string name);
					paraStructList.Namespace = ns;
					paraStructList.Name = name;
				}
				else if (strings[0] == "SelectorType")
				{
					ReadSelectorForStruct(section, line, lineNumber);
				}
				else if (strings[0] == "DefaultSelector")
				{
					if (numOfTokens > 1)
					{
						string defSelStr = strings[1].Trim();
						GetDefaultSelector(section, defSelStr);
					}
				}
				else if (paraStructList == null)
				{
					if (!String.IsNullOrWhiteSpace(line))
					{
						AddError("did not find a parameter set list name in line " + lineNumber);
						ignoreRestOfRecord = true;
					}
					continue;
				}
				else if (!section.Selectors.Any())
				{
					AddError("did not find a selector in line " + lineNumber);
					ignoreRestOfRecord = true;
					continue;
				}
				else if (strings[0] == "ParameterName")
				{
					paraNamesLine = strings;
					paraNamesLineNumber = lineNumber;
				}
				else if (strings[0] == "Type")
				{
					paraTypesLine = strings.ToList();
					paraTypesLineNumber = lineNumber;
				}
				else if (strings[0] == "Info")
				{
					infoStringsLine = strings;
				}
				else if (strings[0] == "Values" || strings[0] == "Value")
				{
					valuesLines.Add(strings);
				}
				else
				{
					valuesLines.Add(strings);
				}
			}

			if (paraStructList != null)
			{
				AddParameterToMultiRecordParameterStructList(section, paraStructList, paraNamesLine, paraTypesLine, infoStringsLine, valuesLines,
					paraNamesLineNumber, paraTypesLineNumber);
			}
		}


		/// <summary>
		/// Uses the same per-selector column blocks as the multi-record struct helper, with members
		/// that are parameter lists. For each list in a block, value row j sets index j for that
		/// block's selector, and empty cells are skipped.
		/// </summary>
		private void AddParameterToMultiRecordParameterStructList(ParameterFileSection fileSection,
			ParameterStructList paraStructList, IList<string> paraNamesLine, IList<string> valueTypesLine,
			IList<string> infoStringsLine, List<string[]> valuesLines, int paraNamesLineNumber, int paraTypesLineNumber)
		{
			RemoveEmptyStringsFromEnd(valueTypesLine);
			int valueTypesLineCount = valueTypesLine != null ? valueTypesLine.Count : 0;
			int infoStringsLineCount = infoStringsLine != null ? infoStringsLine.Count : 0;
			List<int> valuesLinesCounts = new List<int>();
			Dictionary<Selector, List<string>> mapSelector2Values = new Dictionary<Selector, List<string>>();

			for (int i = 0; i < valuesLines.Count; i++)
			{
				valuesLinesCounts.Add(valuesLines.Count() >= i ? valuesLines[i].Count() : 0);
			}

			if (infoStringsLineCount > 1)
			{
				paraStructList.InfoString = GetInfoStringConsiderDelimiter(infoStringsLine[1]);
			}

			int selectorCount = fileSection.IsMultiRecord ? fileSection.Selectors.Count : 1;
			int columnCount = (valueTypesLineCount - 2) / selectorCount;
			if (columnCount != (valueTypesLineCount - 2.0) / selectorCount)
			{
				AddError("for each selector the same parameter must be defined. Line: " + paraNamesLineNumber);
			}

			int colCounter = 0;
			foreach (Selector selector in fileSection.Selectors)
			{
				List<string> paraNames = new List<string>();
				mapSelector2Values.Add(selector, paraNames);
				for (int i = colCounter * columnCount + 2; i < colCounter * columnCount + columnCount + 2; i++)
				{
					string nameString = valueTypesLineCount > i ? paraNamesLine[i] : "";
					GetNameAndNamespaces(nameString, out Namespace ns, out string name);
					paraNames.Add(nameString);

					ParameterList paraList = null;
					if (colCounter == 0) //create parameters
					{
						paraList = ModelObjectFactory.CreateParameterList(paraStructList);
						paraList.Namespace = ns;
						paraList.Name = name;
						if (valueTypesLineCount > i && valueTypesLine != null)
						{
							paraList.ValueAutoType = valueTypesLine[i].Trim() == "Auto";
							if (!paraList.ValueAutoType)
							{
								paraList.ValueType = GetValidValueType(valueTypesLine[i], paraTypesLineNumber, out bool autoValueType);
								paraList.ValueAutoType = autoValueType;
							}
						}
						if (infoStringsLineCount > i)
						{
							paraList.InfoString = GetInfoStringConsiderDelimiter(infoStringsLine[i]);
						}
					}
					else //find parameters
					{
						foreach (ParameterList pl in paraStructList.ParameterLists)
						{
							if (pl.Name == name && pl.Namespace as Namespace == ns)
							{
								paraList = pl;
								break;
							}
						}
					}
					if (paraList != null)
					{
						for (int j = 0; j < valuesLines.Count; j++)
						{
							string[] valuesList = valuesLines[j];
							if (valuesLinesCounts[j] > i && valuesList[i] != "")
							{
								ParameterValueConvert.SetValue(paraList, j, valuesList[i], selector);
							}
						}
					}
				}
				colCounter++;
			}
			List<string> paraNames0 = null;
			foreach (var keyValuePair in mapSelector2Values)
			{
				if (paraNames0 == null)
				{
					paraNames0 = keyValuePair.Value;
				}
				else if (keyValuePair.Value.Count != paraNames0.Count)
				{
					AddError("All parameter lists have to be defined for all selectors. Error in definition of " + keyValuePair.Key.OriginalStringValue);
				}
			}
		}


		/// <summary>
		/// Matches the version line by prefix only; ReadVersion examines its tab fields.
		/// </summary>
		private static bool IsVersion(string line)
		{
			return line.StartsWith("Vector Parameter") || line.StartsWith("Vector OBVETEC");
		}

		/// <summary>
		/// Any trimmed line starting with "Group" counts, and the group name is its second tab
		/// field, or "" if there is none.
		/// </summary>
		private bool IsStartOfGroup(string line, out string groupName)
		{
			string linetrim = line.Trim();
			groupName = "";
			if (!linetrim.StartsWith("Group"))
			{
				return false;
			}
			string[] splittedLine = GetSplittedLine(linetrim);
			if (splittedLine.Length > 1)
			{
				groupName = splittedLine[1];
			}
			return true;
		}

		/// <summary>
		/// Only an exact match with one of the eight record-type constants counts, after trimming.
		/// </summary>
		private static bool IsRecordType(string line)
		{
			string linetrim = line.Trim();
			return linetrim == Constants.ScalarParaSingleRecord ||
				   linetrim == Constants.ScalarListParaSingleRecord ||
				   linetrim == Constants.StructParaSingleRecord ||
				   linetrim == Constants.StructListParaSingleRecord ||
				   linetrim == Constants.ScalarParaMultiRecord ||
				   linetrim == Constants.ScalarListParaMultiRecord ||
				   linetrim == Constants.StructParaMultiRecord ||
				   linetrim == Constants.StructListParaMultiRecord;
		}

		/// <summary>
		/// Consumes lines up to and including the next record-type line, which is returned through
		/// nextRecordType, or up to end of file, which leaves nextRecordType as "". Group lines are
		/// not added to the record's lines; each creates a group at once, and the last one is
		/// returned so the caller can switch groups after the record. Blank lines are kept.
		/// </summary>
		private ParameterGroup ReadRecord(StreamReader fs, ref int lineNumber, out IList<string> lines, out string nextRecordType)
		{
			ParameterGroup parGroup = null;
			lines = new List<string>();
			nextRecordType = "";
			string line;
			while ((line = fs.ReadLine()) != null)
			{
				lineNumber += 1;
				string linetrim = line.Trim();
				if (linetrim != "" && IsStartOfGroup(linetrim, out string groupName))
				{
					parGroup = CreateGroup(groupName);
				}
				else if (linetrim != "" && IsRecordType(linetrim))
				{
					nextRecordType = linetrim;
					break;
				}
				else
				{
					lines.Add(line);
				}
			}
			return parGroup;
		}

		/// <summary>
		/// The last delimited piece is the name and the earlier pieces form a namespace path. The
		/// first piece is searched among the database's top-level namespaces and each later piece
		/// among its parent's children, and missing ones are created. For example, a name with
		/// pieces A, B and x reuses or creates A at the top, B under A, and returns ns = B and name
		/// = x. Text without a delimiter gives ns = null.
		/// </summary>
		private void GetNameAndNamespaces(string nameWithNamespace, out Namespace ns, out string name)
		{
			string[] splittedNameAndNamespaces = nameWithNamespace.Split(Constants.NamespaceDelimiters, StringSplitOptions.None);
			Namespace parentNs = null;
			ns = null;
			if (splittedNameAndNamespaces.Count() > 1)
			{
				for (int i = 0; i < splittedNameAndNamespaces.Count() - 1; i++)
				{
					if (i == 0)
					{
						ns = FindNamespace(mModel.ParameterDB.Namespaces, splittedNameAndNamespaces[i]);
						if (ns == null)
						{
							ns = ModelObjectFactory.CreateNamespace(mModel.ParameterDB);
						}
					}
					else
					{
						if (null == parentNs)
						{
							name = "";
							return;
						}
						ns = FindNamespace(parentNs.ChildNamespaces, splittedNameAndNamespaces[i]);
						if (ns == null)
						{
							ns = ModelObjectFactory.CreateNamespace(parentNs);
						}
					}
					ns.Name = splittedNameAndNamespaces[i];
					parentNs = ns;
				}
				name = splittedNameAndNamespaces[splittedNameAndNamespaces.Count() - 1];
			}
			else
			{
				name = splittedNameAndNamespaces.Any() ? splittedNameAndNamespaces[0] : "";
			}
		}

		/// <summary>
		/// When several namespaces share the name, the last one in the collection is returned.
		/// </summary>
		private static Namespace FindNamespace(IEnumerable<Namespace> coll, string nsName)
		{
			Namespace result = null;
			foreach (Namespace foundns in coll.Where(ns1 => ns1.Name == nsName))
			{
				result = foundns;
			}
			return result;
		}

		/// <summary>
		/// Inside the first pair of double quotes, the first tab is replaced by four spaces, so a
		/// quoted cell with one tab stays one field. For example, a, then "x&lt;tab&gt;y", then z
		/// split to three fields instead of four. Any further tabs inside the quotes still split.
		/// </summary>
		private static string[] GetSplittedLine(string s)
		{
			string str = s;
			if (str.Contains('"'))
			{
				int firstTick = str.IndexOf('"');
				if (firstTick > -1)
				{
					int nextTick = str.IndexOf('"', firstTick + 1);
					if (nextTick > -1)
					{
						int nextTab = str.IndexOf('\t', firstTick, nextTick - firstTick);
						if (nextTab > -1)
						{
							str = str.Substring(0, nextTab) + "    " + str.Substring(nextTab + 1, str.Length - nextTab - 1);
						}
					}
				}
			}

			return str.Split('\t');
		}

		/// <summary>
		/// Strips one enclosing pair of double quotes, but only when the text also contains a tab;
		/// for example, "ab" in quotes keeps its quotes.
		/// </summary>
		private static string GetInfoStringConsiderDelimiter(string infoString)
		{
			string result = infoString;
			if ((infoString.Length > 0) && (infoString.Contains('\t')) && (infoString[0] == '"') && (infoString[infoString.Length - 1] == '"'))
			{
				result = infoString.Substring(1, infoString.Length - 2);
			}

			return result;
		}

		/// <summary>
		/// An unknown type text is reported with its line number and then handled as an auto-typed
		/// String, so reading can continue with a usable type.
		/// </summary>
		private EnumParameterValueType GetValidValueType(string valueTypeString, int lineNumber, out bool autoValueType)
		{
			EnumParameterValueType paraValueType = ConvertValueTypeString(valueTypeString);
			if (paraValueType == EnumParameterValueType.Auto)
			{
				AddError("could not convert parameter value type \"" + valueTypeString + "\" in line " + lineNumber);
				paraValueType = EnumParameterValueType.String;
				autoValueType = true;
				return paraValueType;
			}
			autoValueType = false;
			return paraValueType;
		}

		private static bool IsSelectorTypeStringWithVarPropReference(string selectorTypeString)
		{
			return !string.IsNullOrEmpty(selectorTypeString) && (selectorTypeString.StartsWith(Constants.CtrlVarStr) || selectorTypeString.StartsWith(Constants.CtrlVarRefPrefix));
		}

		/// <summary>
		/// For text with the control-variable prefix, the prefix is cut and every reference prefix
		/// and suffix is removed. For text starting with the reference prefix, only those markers
		/// are removed. Any other text gives "".
		/// </summary>
		private static string ExtractSelectorTypeString(string selectorTypeStringRaw)
		{
			string resultSelectorTypeString = string.Empty;
			if (string.IsNullOrEmpty(selectorTypeStringRaw))
			{
				return resultSelectorTypeString;
			}

			if (selectorTypeStringRaw.StartsWith(Constants.CtrlVarStr))
			{
				resultSelectorTypeString = selectorTypeStringRaw.Substring(Constants.CtrlVarStr.Length);
				resultSelectorTypeString = resultSelectorTypeString.Replace(Constants.CtrlVarRefPrefix, "");
				resultSelectorTypeString = resultSelectorTypeString.Replace(Constants.CtrlVarRefSuffix, "");
			}
			else if (selectorTypeStringRaw.StartsWith(Constants.CtrlVarRefPrefix))
			{
				resultSelectorTypeString = selectorTypeStringRaw.Replace(Constants.CtrlVarRefPrefix, "");
				resultSelectorTypeString = resultSelectorTypeString.Replace(Constants.CtrlVarRefSuffix, "");
			}

			return resultSelectorTypeString;
		}


		/// <summary>
		/// The selector type is assigned to the section in every branch, and an unknown type text
		/// falls back to Integer with an error.
		/// </summary>
		private void ReadSelectorType(ParameterFileSection section, string selectorTypeString, int lineNumber)
		{
			EnumSelectorType selectorType;
			if (selectorTypeString == Constants.StringSelectorType)
			{
				selectorType = EnumSelectorType.String;
			}
			else if (selectorTypeString == Constants.IntegerSelectorType)
			{
				selectorType = EnumSelectorType.Integer;
			}
			else if (IsSelectorTypeStringWithVarPropReference(selectorTypeString))
			{
				selectorType = EnumSelectorType.ControlVarDep;
				ControlVariableRef varDep = null;
				selectorTypeString = ExtractSelectorTypeString(selectorTypeString);
				// Looks up an existing control variable reference by its full name with
				// namespaces, so repeated references share one object; one is created only when
				// none matches.
				foreach (ControlVariableRef testControlVariableRef in mModel.ParameterDB.ControlVariableRefs)
				{
					if (ModelWriter.GetNameWithNamespace(testControlVariableRef.Namespace, testControlVariableRef.Name) != selectorTypeString)
					{
						continue;
					}
					varDep = testControlVariableRef;
					break;
				}
				if (varDep == null)
				{
					varDep = ModelObjectFactory.CreateControlVariable(mModel.ParameterDB);
					GetNameAndNamespaces(selectorTypeString, out Namespace ns, out string name);
					varDep.Namespace = ns;
					varDep.Name = name;
				}
				DefaultSelector defSel = ModelObjectFactory.CreateDefaultSelector(section); //default selector is created, since it is only option to reference a control variable
				defSel.CtrlVarDependency = varDep;
			}
			else
			{
				selectorType = EnumSelectorType.Integer;
				AddError("undefined selector type in line " + lineNumber);
			}
			section.SelectorType = selectorType;
		}

		/// <summary>
		/// Trailing whitespace, including trailing tabs, is trimmed first, so padding columns
		/// produce no selectors. The type is in the second field and selector values start at the
		/// fourth field, matching where parameter rows keep their values. Empty selector values
		/// inside the row are still created.
		/// </summary>
		private void ReadSelectorForScalar(ParameterFileSection section, string selectors, int lineNumber)
		{
			selectors = selectors.TrimEnd();
			string[] strings = GetSplittedLine(selectors);
			ReadSelectorType(section, strings[1], lineNumber);

			for (int i = 3; i < strings.Count(); i++)
			{
				string selValueString = strings[i];
				Selector sel = ModelObjectFactory.CreateSelector(section, -1);
				sel.OriginalStringValue = selValueString; //must also work for empty selectors!
			}
		}

		/// <summary>
		/// Struct rows have no info column, so selector values start at the third field, and empty
		/// cells create no selector.
		/// </summary>
		private void ReadSelectorForStruct(ParameterFileSection section, string selectors, int lineNumber)
		{
			selectors = selectors.TrimEnd();
			string[] strings = GetSplittedLine(selectors);
			ReadSelectorType(section, strings[1], lineNumber);

			for (int i = 2; i < strings.Count(); i++)
			{
				string selValueString = strings[i];
				if (selValueString == "")
				{
					continue;
				}
				Selector sel = ModelObjectFactory.CreateSelector(section, -1);
				sel.OriginalStringValue = selValueString;
			}
		}

		/// <summary>
		/// Matches the cleaned text against the original strings of the section's selectors, so it
		/// only finds selectors defined by an earlier SelectorType row. When nothing matches, no
		/// default selector is created.
		/// </summary>
		private static void GetDefaultSelector(ParameterFileSection section, string defaultSelectorString)
		{
			Selector defaultSelector = null;
			if (defaultSelectorString.StartsWith(Constants.EnumSelectorRefPrefix))
			{
				defaultSelectorString = defaultSelectorString.Replace(Constants.EnumSelectorRefPrefix, "");
			}
			foreach (Selector sel in section.Selectors)
			{
				if (sel.OriginalStringValue == defaultSelectorString)
				{
					defaultSelector = sel;
					break;
				}
			}
			if (defaultSelector != null)
			{
				DefaultSelector defSectionSel = ModelObjectFactory.CreateDefaultSelector(section);
				defSectionSel.Selector = defaultSelector;
			}
		}

		/// <summary>
		/// "Auto" maps to String; an unrecognised string maps to Auto, which GetValidValueType
		/// reports as an error.
		/// </summary>
		private static EnumParameterValueType ConvertValueTypeString(string value)
		{
			switch (value)
			{
				case Constants.IntegerReadableString:
					return EnumParameterValueType.Integer;
				case Constants.FloatReadableString:
					return EnumParameterValueType.Float;
				case "Auto":
				case Constants.StringReadableString:
					return EnumParameterValueType.String;
				case Constants.DataReadableString:
					return EnumParameterValueType.Data;
				case Constants.SignalReadableString:
					return EnumParameterValueType.Signal;
				case Constants.EnvvarIntReadableString:
					return EnumParameterValueType.EnvvarInt;
				case Constants.EnvvarFloatReadableString:
					return EnumParameterValueType.EnvvarFloat;
				case Constants.EnvvarStringReadableString:
					return EnumParameterValueType.EnvvarString;
				case Constants.EnvvarDataReadableString:
					return EnumParameterValueType.EnvvarData;
				case Constants.SysvarIntReadableString:
					return EnumParameterValueType.SysvarInt;
				case Constants.SysvarLongLongReadableString:
					return EnumParameterValueType.SysvarLongLong;
				case Constants.SysvarFloatReadableString:
					return EnumParameterValueType.SysvarFloat;
				case Constants.SysvarStringReadableString:
					return EnumParameterValueType.SysvarString;
				case Constants.SysvarDataReadableString:
					return EnumParameterValueType.SysvarData;
				case Constants.SysvarIntArrayReadableString:
					return EnumParameterValueType.SysvarIntArray;
				case Constants.SysvarFloatArrayReadableString:
					return EnumParameterValueType.SysvarFloatArray;
				case Constants.NetworkReadableString:
					return EnumParameterValueType.Network;
				case Constants.NodeReadableString:
					return EnumParameterValueType.Node;
				case Constants.MessageReadableString:
					return EnumParameterValueType.Message;
				case Constants.FrFrameReadableString:
					return EnumParameterValueType.FrFrame;
				case Constants.PDUReadableString:
					return EnumParameterValueType.PDU;
				case Constants.FrPDUReadableString:
					return EnumParameterValueType.FrPDU;
				default:
					return EnumParameterValueType.Auto;
			}
		}

		private static void RemoveEmptyStringsFromEnd(IList<string> section)
		{
			// A record without the line, such as a struct without a Type line, has nothing to trim.
			if (section == null)
			{
				return;
			}
			// Walks back from the end to the last entry that has any character other than a tab,
			// then removes everything after it. For example, ["a", "", "\t\t", ""] becomes ["a"],
			// while an entry made of spaces is kept.
			int lastUsed = section.Count - 1;
			for (; lastUsed >= 0; lastUsed--)
			{
				if (string.IsNullOrEmpty(section[lastUsed]) || section[lastUsed] == null)
				{
					continue;
				}

				if (!section[lastUsed].Any(c => c != '\t'))
				{
					continue;
				}

				break;
			}
			for (var index = section.Count - 1; index > lastUsed; index--)
			{
				section.RemoveAt(index);
			}
		}

	}
}
