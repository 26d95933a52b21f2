/*
 * Tests editing of a parameter model: building through the factory, copying, cascading deletes,
 * undo and redo, transactions, the dirty flag and observers. The helpers create selectors,
 * dependencies and values in a fixed order. BuildAllRecordKinds creates, in code, the content that
 * most tests load from AllRecordKinds.txt through ParameterFileTests.Read. Tests then pick the
 * first section with ScalarMulti and compare written text to check whole-model state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vector.OBVETEC.Models.Parameter;
using Vector.OBVETEC.Models.Parameter.Entities;
using Vector.Reusable.ModelFramework;
using Vector.Reusable.UndoFramework.Core;
using Xunit;

namespace Vector.Tests
{
    public class ParameterEditingTests
    {
        /// <summary>
        /// Creates one value per string in the given order, all inside the same dependency.
        /// </summary>
        private static void AddValues(ParameterValueListDependency dependency, params string[] values)
        {
            foreach (var value in values)
            {
                ModelObjectFactory.CreateParameterValue(dependency).OriginalStringValue = value;
            }
        }

        /// <summary>
        /// Makes a new dependency on each call; a null selector is used for the members of sections
        /// created without selectors.
        /// </summary>
        private static void AddValue(Parameter parameter, Selector selector, string value)
        {
            var dependency = ModelObjectFactory.CreateParameterValueDependency(parameter);
            dependency.Selector = selector;
            ModelObjectFactory.CreateParameterValue(dependency).OriginalStringValue = value;
        }

        /// <summary>
        /// Sets the section's selector type before creating selectors. ToArray makes the selectors
        /// at once; a deferred Select would create new ones each time it was enumerated. Array
        /// positions follow the order of values and are later used to bind defaults and
        /// dependencies.
        /// </summary>
        private static Selector[] AddSelectors(ParameterFileSection section, EnumSelectorType type, params string[] values)
        {
            section.SelectorType = type;
            return values.Select(value =>
            {
                var selector = ModelObjectFactory.CreateSelector(section);
                selector.OriginalStringValue = value;
                return selector;
            }).ToArray();
        }

        /// <summary>
        /// Builds the content of Data/AllRecordKinds.txt through the factory.
        /// </summary>
        internal static ParameterModel BuildAllRecordKinds()
        {
            // Sections are added to the group in the order they are created here; ScalarMulti asks
            // for position 0, the first one created below.
            var model = new ParameterModel();
            var db = model.CreateParameterDB();
            var a = ModelObjectFactory.CreateNamespace(db);
            a.Name = "A";
            // B is nested in A, so a parameter placed in B gets the qualified name "A::B::p".
            var b = ModelObjectFactory.CreateNamespace(a);
            b.Name = "B";
            var group = ModelObjectFactory.CreateGroup(db);
            group.Name = "Main";

            // Sections created with true are the ones given selectors and a default selector
            // below; those created with false get neither.
            var scalarMulti = ModelObjectFactory.CreateScalarParameterFileSection(group, true);
            // "0x2" is kept as its text; a copy of this selector later reports IntegerValue 2.
            var s = AddSelectors(scalarMulti, EnumSelectorType.Integer, "1", "0x2");
            ModelObjectFactory.CreateDefaultSelector(scalarMulti).Selector = s[0];
            var p = ModelObjectFactory.CreateParameter(scalarMulti);
            p.Name = "p";
            p.Namespace = b;
            // The value type is fixed to Integer instead of being detected automatically.
            p.ValueAutoType = false;
            p.ValueType = EnumParameterValueType.Integer;
            AddValue(p, s[0], "10");
            // One dependency per selector; the second holds the hex text "0xFF", which the copy
            // tests check.
            AddValue(p, s[1], "0xFF");

            var list = ModelObjectFactory.CreateParameterList(ModelObjectFactory.CreateScalarListParameterFileSection(group, false));
            list.Name = "L";
            AddValues(ModelObjectFactory.CreateParameterValueListDependency(list), "1", "2", "3");

            var parameterStruct = ModelObjectFactory.CreateParameterStruct(ModelObjectFactory.CreateStructParameterFileSection(group, false));
            parameterStruct.Name = "S";
            foreach (var member in new[] { "a:1", "b:x" })
            {
                var parameter = ModelObjectFactory.CreateParameter(parameterStruct);
                parameter.Name = member.Split(':')[0];
                // "a:1" becomes member a with value "1" and "b:x" becomes member b with value "x",
                // neither bound to a selector.
                AddValue(parameter, null, member.Split(':')[1]);
            }

            var structListMulti = ModelObjectFactory.CreateStructListParameterFileSection(group, true);
            var t = AddSelectors(structListMulti, EnumSelectorType.String, "red", "blue");
            // The default here is the second selector, "blue".
            ModelObjectFactory.CreateDefaultSelector(structListMulti).Selector = t[1];
            var structList = ModelObjectFactory.CreateParameterStructList(structListMulti);
            structList.Name = "SL";
            foreach (var name in new[] { "x", "y" })
            {
                var member = ModelObjectFactory.CreateParameterList(structList);
                member.Name = name;
                // Each of x and y gets one dependency per selector, each holding the list "1.5",
                // "2".
                foreach (var selector in t)
                {
                    var dependency = ModelObjectFactory.CreateParameterValueListDependency(member);
                    dependency.Selector = selector;
                    AddValues(dependency, "1.5", "2");
                }
            }

            var controlled = ModelObjectFactory.CreateScalarParameterFileSection(group, true);
            // The type is set here and again, to the same value, by AddSelectors below.
            controlled.SelectorType = EnumSelectorType.ControlVarDep;
            var controlVariable = ModelObjectFactory.CreateControlVariable(db);
            controlVariable.Name = "Var";
            controlVariable.Namespace = a;
            // This section's default selector points to a control variable rather than to a
            // selector; the copy test checks that this link ends up on the target's first
            // ControlVariableRef.
            ModelObjectFactory.CreateDefaultSelector(controlled).CtrlVarDependency = controlVariable;
            var c = AddSelectors(controlled, EnumSelectorType.ControlVarDep, "0", "1");
            var q = ModelObjectFactory.CreateParameter(controlled);
            q.Name = "q";
            AddValue(q, c[0], "abc");
            AddValue(q, c[1], "def");

            var listMulti = ModelObjectFactory.CreateScalarListParameterFileSection(group, true);
            var u = AddSelectors(listMulti, EnumSelectorType.Integer, "3", "4");
            ModelObjectFactory.CreateDefaultSelector(listMulti).Selector = u[1];
            var multiList = ModelObjectFactory.CreateParameterList(listMulti);
            multiList.Name = "LM";
            multiList.Namespace = a;
            // The two dependencies hold lists of different lengths: two values for "3" and three
            // for "4".
            var first = ModelObjectFactory.CreateParameterValueListDependency(multiList);
            first.Selector = u[0];
            AddValues(first, "1", "2");
            var second = ModelObjectFactory.CreateParameterValueListDependency(multiList);
            second.Selector = u[1];
            AddValues(second, "5", "6", "7");

            var structMulti = ModelObjectFactory.CreateStructParameterFileSection(group, true);
            var w = AddSelectors(structMulti, EnumSelectorType.String, "on", "off");
            ModelObjectFactory.CreateDefaultSelector(structMulti).Selector = w[0];
            var multiStruct = ModelObjectFactory.CreateParameterStruct(structMulti);
            multiStruct.Name = "SM";
            foreach (var name in new[] { "m", "n" })
            {
                var parameter = ModelObjectFactory.CreateParameter(multiStruct);
                parameter.Name = name;
                // Gives values such as "mon" and "moff" for member m.
                AddValue(parameter, w[0], name + "on");
                AddValue(parameter, w[1], name + "off");
            }

            var singleStructList = ModelObjectFactory.CreateParameterStructList(ModelObjectFactory.CreateStructListParameterFileSection(group, false));
            singleStructList.Name = "SL1";
            foreach (var name in new[] { "i", "j" })
            {
                var member = ModelObjectFactory.CreateParameterList(singleStructList);
                member.Name = name;
                AddValues(ModelObjectFactory.CreateParameterValueListDependency(member), "7", "8");
            }
            return model;
        }

        private static ParameterModel ReadAllRecordKinds()
        {
            return ParameterFileTests.Read(ParameterFileTests.DataText("AllRecordKinds.txt"));
        }

        private static ScalarParameterFileSection ScalarMulti(ParameterModel model)
        {
            return ParameterFileTests.Section<ScalarParameterFileSection>(model, 0);
        }

        [Fact]
        public void ModelBuiltInCode_IsWhatTheWriterWrites()
        {
            // The writer's text for the code-built model must equal the stored file text exactly.
            var model = BuildAllRecordKinds();
            Assert.Equal(ParameterFileTests.DataText("AllRecordKinds.txt"), ParameterFileTests.Write(model));

            // A group created at an index goes there.
            var inserted = ModelObjectFactory.CreateGroup(model.ParameterDB, 0);
            // CreateGroup with index 0 puts the new group in front of the existing one.
            Assert.Same(inserted, model.ParameterDB.ParameterGroups[0]);
            Assert.Equal(0, inserted.IndexInMasterContainer);
        }

        [Fact]
        public void CopyFrom_CopiesTheContent_RelinkedToTheTargetModel()
        {
            var source = ReadAllRecordKinds();
            var target = new ParameterModel();
            var reloadEvents = new List<bool>();
            // Records the Start flag of each reload event; one copy must raise exactly one start
            // and one end.
            target.ParameterModelReloadInProgress += (sender, e) => reloadEvents.Add(e.Start);

            target.CopyFrom(source);

            Assert.Equal(new[] { true, false }, reloadEvents);
            // Equal written text is the check that the whole content was copied.
            Assert.Equal(ParameterFileTests.Write(source), ParameterFileTests.Write(target));
            var copied = ScalarMulti(target);
            var parameter = copied.Parameters[0];
            // Assert.Same against the target's own objects shows links were redirected into the
            // target model rather than left pointing at the source.
            Assert.Same(target.ParameterDB.Namespaces[0].ChildNamespaces[0], parameter.Namespace);
            Assert.Same(copied.Selectors[0], copied.DefaultSelector.Selector);
            Assert.Same(copied.Selectors[1], parameter.ParameterValueDependencies[1].Selector);
            Assert.Same(target.ParameterDB.ControlVariableRefs[0], ParameterFileTests.Section<ParameterFileSection>(target, 4).DefaultSelector.CtrlVarDependency);

            // Changing the copy leaves the source unchanged.
            parameter.Name = "changed";
            copied.Selectors[0].OriginalStringValue = "9";
            // The source still writes the original file text, so the edited objects belong to the
            // copy alone.
            Assert.Equal(ParameterFileTests.DataText("AllRecordKinds.txt"), ParameterFileTests.Write(source));
        }

        [Fact]
        public void CreateCopyOfSectionAndCreateAsCopy_CopyIntoAnotherGroup()
        {
            var model = ReadAllRecordKinds();
            var group = ModelObjectFactory.CreateGroup(model.ParameterDB);
            var source = ScalarMulti(model);

            // The section is copied into a new group of the same model, so the parameter keeps
            // namespace B and its "A::B::p" name.
            var copy = (ScalarParameterFileSection)ModelObjectFactory.CreateCopyOfSection(group, source);
            Assert.Equal(new[] { "1", "0x2" }, copy.Selectors.Select(s => s.OriginalStringValue));
            Assert.Same(copy.Selectors[0], copy.DefaultSelector.Selector);
            Assert.Equal("A::B::p", copy.Parameters.Single().FullyQualifiedName);
            // Value dependencies link to the copy's own selectors at the same position.
            Assert.Same(copy.Selectors[0], copy.Parameters[0].ParameterValueDependencies[0].Selector);

            // Copying a single parameter into the copied section binds its second dependency to
            // the copy's second selector and keeps the "0xFF" text.
            var parameter = ModelObjectFactory.CreateParameterAsCopy(copy, source.Parameters[0]);
            Assert.Equal(2, copy.Parameters.Count);
            Assert.Equal("A::B::p", parameter.FullyQualifiedName);
            Assert.Same(copy.Selectors[1], parameter.ParameterValueDependencies[1].Selector);
            Assert.Equal("0xFF", parameter.ParameterValueDependencies[1].Value.OriginalStringValue);
            var selector = ModelObjectFactory.CreateSelectorAsCopy(copy, source.Selectors[1]);
            // The copy of selector "0x2" reads as integer 2.
            Assert.Equal(2, selector.IntegerValue);
        }

        [Fact]
        public void DeletingASelector_DropsTheDefaultSelectorAndTheValueLinks()
        {
            var model = ReadAllRecordKinds();
            var section = ScalarMulti(model);
            var dependency = section.Parameters[0].ParameterValueDependencies[0];

            // Deleting the default selector cascades: one of the two selectors remains, the
            // default selector entry is gone, and the value dependency loses its selector link.
            section.Selectors.DeleteChild(section.Selectors[0]);

            Assert.Single(section.Selectors);
            Assert.Null(section.DefaultSelector);
            Assert.Null(dependency.Selector);
        }

        [Fact]
        public void DeletingANamespaceOrAGroup_RemovesChildrenAndLinks()
        {
            var model = ReadAllRecordKinds();
            var parameter = ScalarMulti(model).Parameters[0];
            // Namespace A is deleted with its child B, so p, which sat in B, loses its namespace.
            model.ParameterDB.Namespaces[0].Delete();
            Assert.Null(parameter.Namespace);
            Assert.Empty(model.ParameterDB.Namespaces);

            // Registered only after the namespace delete, so the observer sees just the group
            // delete, whose cascade reports p through the Parameter interface.
            var observer = new Observer();
            model.RegisterModelObserver(observer);
            model.ParameterDB.ParameterGroups[0].Delete();
            Assert.Empty(model.ParameterDB.ParameterGroups);
            Assert.Contains(parameter, observer.Events.Where(e => e.Item1 == "deleted").Select(e => e.Item2));
        }

        [Fact]
        public void UndoRedo_RestoresDeletesWithTheirLinksAndIndex()
        {
            var model = ReadAllRecordKinds();
            // Clearing after loading makes the edits below the only undoable steps; the written
            // text is the baseline to return to.
            model.ClearActions();
            Assert.False(model.CanUndo);
            var text = ParameterFileTests.Write(model);
            var section = ScalarMulti(model);
            var selector = section.Selectors[0];

            selector.Delete();
            Assert.True(model.CanUndo);
            // A single undo restores the selector, its place at index 0, the default selector and
            // the value link. CanUndo is false afterwards, so the delete and its cascade were one
            // step.
            model.Undo();

            Assert.Same(selector, section.Selectors[0]);
            Assert.Same(selector, section.DefaultSelector.Selector);
            Assert.Same(selector, section.Parameters[0].ParameterValueDependencies[0].Selector);
            Assert.Equal(text, ParameterFileTests.Write(model));
            Assert.False(model.CanUndo);
            Assert.True(model.CanRedo);

            // Redo repeats the cascade, which again drops the default selector.
            model.Redo();
            Assert.Null(section.DefaultSelector);
            model.Undo();
            Assert.Equal(text, ParameterFileTests.Write(model));

            var parameter = section.Parameters[0];
            model.ParameterDB.Namespaces[0].Delete();
            model.Undo();
            // Undoing the namespace delete restores B under A and p's link to it.
            Assert.Equal("A::B::p", parameter.FullyQualifiedName);
        }

        [Fact]
        public void UndoRedo_PropertiesCreationLinksAndIndexChanges()
        {
            var model = ReadAllRecordKinds();
            model.ClearActions();
            var text = ParameterFileTests.Write(model);
            var group = model.ParameterDB.ParameterGroups[0];
            var section = ScalarMulti(model);

            // Moves section 0 to index 3. The edits after it are single steps, except the
            // selector's integer edit, which counts as one step for both forms.
            group.ParameterFileSections.ChangeIndex(section, 3);
            Assert.Equal(3, section.IndexInMasterContainer);
            section.Parameters[0].Name = "renamed";
            var created = ModelObjectFactory.CreateParameter(section, 0);
            section.Parameters[1].Namespace = null;
            // The selector's integer and text form change together as one undo step.
            section.Selectors[1].IntegerValue = 7;
            Assert.Equal("7", section.Selectors[1].OriginalStringValue);

            model.Undo();
            Assert.Equal("0x2", section.Selectors[1].OriginalStringValue);
            Assert.Equal(2, section.Selectors[1].IntegerValue);
            model.Undo();
            // These two undos take back the namespace change and then the creation, so the created
            // parameter is gone.
            model.Undo();
            Assert.DoesNotContain(created, section.Parameters);
            while (model.CanUndo)
            {
                model.Undo();
            }
            // Undoing every step returns to the loaded text.
            Assert.Equal(text, ParameterFileTests.Write(model));

            while (model.CanRedo)
            {
                model.Redo();
            }
            Assert.Equal(3, section.IndexInMasterContainer);
            // After redoing all steps, the created parameter sits at index 0, which pushes the
            // renamed one to index 1.
            Assert.Equal("renamed", section.Parameters[1].Name);
            Assert.Equal(7, section.Selectors[1].IntegerValue);

            // New text undoes to the text it replaced.
            section.Selectors[1].OriginalStringValue = "9";
            model.Undo();
            // Setting the text after the integer edit is its own step and undoes to "7".
            Assert.Equal("7", section.Selectors[1].OriginalStringValue);

            model.ClearActions();
            // ClearActions empties both the undo and the redo history.
            Assert.False(model.CanUndo);
            Assert.False(model.CanRedo);
        }

        [Fact]
        public void RecordModelTransaction_RecordsABlockAsOneStep_OrDiscardsIt()
        {
            var model = ReadAllRecordKinds();
            var parameter = ScalarMulti(model).Parameters[0];
            // The transaction records into this separate manager rather than the model's own
            // history.
            var manager = new VActionManager();

            using (new RecordModelTransaction(manager, model))
            {
                parameter.Name = "one";
                parameter.InfoString = "two";
                ModelObjectFactory.CreateParameter(ScalarMulti(model));
            }
            Assert.Equal(2, ScalarMulti(model).Parameters.Count);
            // One undo takes back the rename, the info text and the created parameter; CanUndo
            // false shows they formed one step.
            manager.Undo();
            Assert.Equal("p", parameter.Name);
            Assert.Equal(string.Empty, parameter.InfoString);
            Assert.Single(ScalarMulti(model).Parameters);
            Assert.False(manager.CanUndo);

            // Discard keeps the change already made but leaves nothing in the manager to undo.
            var discarded = new RecordModelTransaction(manager, model);
            parameter.Name = "three";
            discarded.Discard();
            Assert.Equal("three", parameter.Name);
            Assert.False(manager.CanUndo);
        }

        [Fact]
        public void DirtyFlag_IsSetByEdits_AndResetByLoadingAndUndo()
        {
            var model = ReadAllRecordKinds();
            model.ClearActions();
            // A freshly read model with cleared history starts clean.
            Assert.False(model.IsDirty);
            int dirtyChanges = 0, modelChanges = 0;
            model.DirtyFlagChanged += (sender, e) => dirtyChanges++;
            model.ModelChanged += (sender, e) => modelChanges++;

            var parameter = ScalarMulti(model).Parameters[0];
            parameter.Name = "x";
            Assert.True(model.IsDirty);
            // The first edit raises DirtyFlagChanged once and ModelChanged once.
            Assert.Equal(1, dirtyChanges);
            Assert.Equal(1, modelChanges);

            using (new CollectModelChangedEventForThisBlock(model))
            {
                parameter.Name = "y";
                parameter.InfoString = "z";
                // Inside the block ModelChanged is held back; leaving it raises a single event for
                // both edits, so the count goes from 1 to 2, not 3.
                Assert.Equal(1, modelChanges);
            }
            Assert.Equal(2, modelChanges);

            model.Undo();
            Assert.True(model.IsDirty);
            model.Undo();
            model.Undo();
            // The model becomes clean only after the last of the three undos. DirtyFlagChanged
            // fired twice in all, once when set and once when cleared, so the undos in between
            // raised none.
            Assert.False(model.IsDirty);
            Assert.Equal(2, dirtyChanges);

            parameter.Name = "w";
            // Reading file content into the model clears the dirty flag even though an edit came
            // just before it.
            Assert.True(new Vector.OBVETEC.Models.Parameter.Persistency.ModelReader(model).ReadFromString(ParameterFileTests.DataText("TwoGroups.txt")));
            Assert.False(model.IsDirty);
        }

        /// <summary>
        /// Events for Parameter objects get plain names and all other objects get names starting
        /// with "other", so tests can filter by prefix. Link events of other objects are not
        /// recorded, and full-update notifications are collected in a separate list.
        /// </summary>
        private class Observer : IModelObserver<Parameter>, IModelObserver<ModelObject>
        {
            public readonly List<Tuple<string, ModelObject>> Events = new List<Tuple<string, ModelObject>>();
            public readonly List<string> FullUpdates = new List<string>();

            public void OnNotifyPostPropChange(Parameter modelObject) { Events.Add(Tuple.Create("changed", (ModelObject)modelObject)); }
            public void OnNotifyObjectDeleted(Parameter modelObject) { Events.Add(Tuple.Create("deleted", (ModelObject)modelObject)); }
            public void OnNotifyObjectCreated(Parameter modelObject) { Events.Add(Tuple.Create("created", (ModelObject)modelObject)); }
            public void OnNotifyObjectLinked(Parameter linkSource, ModelObject linkDestination, int linkType) { Events.Add(Tuple.Create("linked " + linkType, linkDestination)); }
            public void OnNotifyObjectUnlinked(Parameter linkSource, ModelObject linkDestination, int linkType) { Events.Add(Tuple.Create("unlinked " + linkType, linkDestination)); }
            public void OnNotifyPostPropChange(ModelObject modelObject) { Events.Add(Tuple.Create("other changed", modelObject)); }
            public void OnNotifyObjectDeleted(ModelObject modelObject) { Events.Add(Tuple.Create("other deleted", modelObject)); }
            public void OnNotifyObjectCreated(ModelObject modelObject) { Events.Add(Tuple.Create("other created", modelObject)); }
            public void OnNotifyObjectLinked(ModelObject linkSource, ModelObject linkDestination, int linkType) { }
            public void OnNotifyObjectUnlinked(ModelObject linkSource, ModelObject linkDestination, int linkType) { }
            public void OnNotifyForceFullUpdate() { FullUpdates.Add("force"); }
            public void OnNotifyFullUpdateIsDoneOnNextIdle() { FullUpdates.Add("idle"); }
            public void OnNotifyUpdatesDeferredUntilNextFullUpdate() { FullUpdates.Add("deferred"); }
        }

        [Fact]
        public void Observers_HearTheChangesOfTheirObjectType()
        {
            var model = ReadAllRecordKinds();
            var observer = new Observer();
            model.RegisterModelObserver(observer);
            var section = ScalarMulti(model);
            var ns = model.ParameterDB.Namespaces[0];

            // Expected order: created, changed for the name, linked then changed for each
            // namespace set, unlinked then changed when it is cleared, then deleted.
            var parameter = ModelObjectFactory.CreateParameter(section);
            parameter.Name = "n";
            parameter.Namespace = ns;
            parameter.Namespace = null;
            parameter.Delete();
            section.Selectors[0].OriginalStringValue = "5";

            var linkType = (int)EnumLinkType.Parameter2Namespace;
            Assert.Equal(new[] { "created", "changed", "linked " + linkType, "changed", "unlinked " + linkType, "changed", "deleted" },
                observer.Events.Where(e => !e.Item1.StartsWith("other")).Select(e => e.Item1));
            // The selector's text change reaches the observer through the ModelObject interface.
            Assert.Contains(observer.Events, e => e.Item1 == "other changed" && e.Item2 == section.Selectors[0]);

            // After this call the observer hears "deferred" and no further changes until
            // NotifyForceFullUpdate, which sends "force" and lets later changes through; so only
            // the "loud" rename is recorded.
            model.StopUpdatesUntilNextFullUpdate();
            observer.Events.Clear();
            section.Parameters[0].Name = "quiet";
            Assert.Empty(observer.Events);
            model.NotifyForceFullUpdate();
            section.Parameters[0].Name = "loud";
            Assert.Single(observer.Events);
            Assert.Equal(new[] { "deferred", "force" }, observer.FullUpdates);

            model.UnregisterModelObserver(observer);
            section.Parameters[0].Name = "unheard";
            // After unregistering, the count stays at the one event recorded before.
            Assert.Single(observer.Events);
        }
    }
}
