/*
 * Reads the parameter file named by the first argument into a ParameterModel and prints the
 * reader's errors. When a second argument names a control-variable project file, it also loads
 * that file's control variables. It then validates the model through ParameterModelValidator,
 * prints each collected result with its position, and writes the model text produced by
 * ModelWriter. The exit code is 0 only when reading and validation both succeed.
 */
using System;
using System.Collections.Generic;
using Vector.OBVETEC.Models.Parameter;
using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel;
using Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Entities;
using Vector.OBVETEC.Models.Parameter.Entities;
using Vector.OBVETEC.Models.Parameter.Persistency;
using Vector.OBVETEC.Models.Parameter.Validation;

namespace ParameterFileCheck
{
    /// <summary>
    /// Reads a parameter file, validates it (optionally against a control-variable project file)
    /// and prints it as the ModelWriter writes it.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Accepts every symbol; a real program checks symbols against its project data.
        /// </summary>
        private class AcceptAllSymbols : ISymbolValidator
        {
            /// <summary>
            /// Every symbol value passes with an empty error text, so symbols never add a failure
            /// to this run.
            /// </summary>
            public bool ValidateSymbolValue(string persistenceString, EnumParameterValueType type, out string error)
            {
                error = string.Empty;
                return true;
            }
        }

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: ParameterFileCheck <parameter file> [<control-variable project file>]");
                return 2;
            }

            var model = new ParameterModel();
            var reader = new ModelReader(model);
            // A failed read does not stop the run: whatever was loaded is still validated and
            // printed, and the failure shows only in the exit code.
            bool readOk = reader.LoadParameterDB(args[0]);
            Console.WriteLine("Read: " + (readOk ? "ok" : "failed"));
            foreach (string error in reader.GetReaderErrorStrings())
            {
                Console.WriteLine("  reader: " + error);
            }

            // Stays null when no project file is given, and is passed to ValidateModel as it is.
            IEnumerable<ControlVariable> controlVariables = null;
            if (args.Length > 1)
            {
                var projectModel = new ProjectModel();
                // Fully qualified because the parameter-file ModelReader from the imported
                // namespace has the same short name.
                if (!new Vector.OBVETEC.Models.Parameter.ControlVariables.ProjectModel.Persistency.ModelReader(projectModel).LoadControlVariableProjectModel(args[1]))
                {
                    Console.WriteLine("Cannot read the control-variable project file " + args[1]);
                    return 1;
                }
                controlVariables = projectModel.ProjectControlVariables.ControlVariables;
            }

            var collector = ParameterModelValidator.ModelValidationResultCollector;
            // The empty array means no other parameter models take part in the validation.
            bool valid = ParameterModelValidator.ValidateModel(collector, model, new ParameterModel[0], new AcceptAllSymbols(), controlVariables);
            Console.WriteLine("Valid: " + (valid ? "yes" : "no"));
            foreach (ModelValidationResult result in collector.Results)
            {
                var position = result.ModelPosition;
                // An index printed here is -1 when that object's master container is not a set.
                Console.WriteLine("  " + result.Depth + ": " + result.ErrorText + " (" + position.PositionType + " at group " + position.Group.IndexInMasterContainer
                    + ", section " + position.Section.IndexInMasterContainer + ", parameter " + position.Parameter.IndexInMasterContainer + ")");
            }

            Console.WriteLine();
            Console.Write(new ModelWriter(model).WriteToString());
            return readOk && valid ? 0 : 1;
        }
    }
}
