/*
 * Tests for the undo framework, all driven through the private mValue field, which the recorded
 * actions write to. xUnit builds a new instance per test, so mValue starts at 0 in each one.
 * Recording runs an action at once, except inside a transaction, where actions are held until
 * commit and then undone together as a single step.
 */
using System.Collections.Generic;
using Vector.Reusable.UndoFramework.Core;
using Vector.Reusable.UndoFramework.Extensions;
using Xunit;

namespace Vector.Tests
{
    public class UndoFrameworkTests
    {
        private int mValue;

        /// <summary>
        /// The old value is read from mValue when this is called, so each call must come after the
        /// previous change has run. For example, after Change(1) runs, Change(2) carries old 1 and
        /// new 2.
        /// </summary>
        private VChangePropertyAction<int> Change(int newValue)
        {
            return new VChangePropertyAction<int>(mValue, newValue, val => mValue = val);
        }

        [Fact]
        public void ActionManager_UndoesAndRedoesRecordedActions()
        {
            var manager = new VActionManager();
            // Marking the empty history as saved is what makes the flag true again once both
            // actions are undone.
            manager.IsModelInLastSavedState = true;
            manager.RecordAction(Change(1));
            Assert.False(manager.IsModelInLastSavedState);
            manager.RecordAction(Change(2));
            Assert.Equal(2, mValue);

            manager.Undo();
            Assert.Equal(1, mValue);
            manager.Undo();
            Assert.Equal(0, mValue);
            Assert.False(manager.CanUndo);
            Assert.True(manager.IsModelInLastSavedState);

            manager.Redo();
            Assert.Equal(1, mValue);
            Assert.True(manager.CanRedo);

            // Recording after an undo drops the redo branch.
            manager.RecordAction(Change(5));
            Assert.False(manager.CanRedo);
            // Change(5) was built with old value 1, so undoing it restores 1 and not 0.
            manager.Undo();
            Assert.Equal(1, mValue);
        }

        /// <summary>
        /// A change of mValue that absorbs the change recorded after it, so both undo as one step.
        /// </summary>
        private class MergingChange : VActionBase
        {
            /// <summary>
            /// The change writes straight into the test instance's field.
            /// </summary>
            private readonly UndoFrameworkTests mOwner;
            private readonly int mOldValue;
            /// <summary>
            /// This is not readonly because a merge replaces it with the absorbed action's target.
            /// </summary>
            private int mNewValue;

            public MergingChange(UndoFrameworkTests owner, int newValue)
            {
                mOwner = owner;
                // Snapshot taken at construction and never changed, so undo restores the value
                // from before the first change, even after merges.
                mOldValue = owner.mValue;
                mNewValue = newValue;
            }

            protected override void ExecuteCore()
            {
                mOwner.mValue = mNewValue;
            }

            protected override void UnExecuteCore()
            {
                mOwner.mValue = mOldValue;
            }

            /// <summary>
            /// Only another MergingChange is absorbed. The old value is kept, so 0→1 merged with →2
            /// leaves one step that goes 0→2 and undoes to 0.
            /// </summary>
            public override bool TryToMerge(IVAction actionToMerge)
            {
                var next = actionToMerge as MergingChange;
                if (next == null)
                {
                    return false;
                }
                mNewValue = next.mNewValue;
                // Applies the absorbed target here, so mValue reflects the merged change.
                ExecuteCore();
                return true;
            }
        }

        [Fact]
        public void ActionManager_MergesOnlyIntoTheLastActionOfTheHistory()
        {
            var manager = new VActionManager();
            manager.RecordAction(new MergingChange(this, 1));
            manager.RecordAction(new MergingChange(this, 2));
            // One undo returns to 0 and leaves nothing to undo, which shows the second change was
            // merged into the first.
            manager.Undo();
            Assert.Equal(0, mValue);
            Assert.False(manager.CanUndo);

            // An undone action takes no more merges: the next one is recorded on its own.
            manager.RecordAction(new MergingChange(this, 3));
            Assert.Equal(3, mValue);
            // Back to 0 in one undo: the change to 3 was its own step, with old value 0 captured
            // after the undo.
            manager.Undo();
            Assert.Equal(0, mValue);

            // After Clear, a new action still starts a fresh, undoable step.
            manager.Clear();
            manager.RecordAction(new MergingChange(this, 4));
            Assert.True(manager.CanUndo);
        }

        [Fact]
        public void ActionManager_SkipsActionsWithoutChanges()
        {
            var manager = new VActionManager();
            // Old and new values are both 0 here, and the test expects nothing to be recorded.
            manager.RecordAction(Change(0));
            Assert.False(manager.CanUndo);
        }

        [Fact]
        public void Transaction_CommitRecordsOneStep_DiscardRecordsNothing()
        {
            var manager = new VActionManager();
            var log = new List<int>();
            // Disposing the transaction commits it.
            using (var transaction = VTransaction.Create(manager))
            {
                // Actions recorded inside a transaction are collected, not executed.
                manager.RecordAction(new VChangePropertyAction<int>(0, 1, log.Add));
                manager.RecordAction(new VChangePropertyAction<int>(1, 2, log.Add));
                Assert.Equal(2, transaction.ActionCount);
                // A second transaction cannot start while one is recording.
                Assert.Throws<VUndoRedoException>(() => VTransaction.Create(manager));
            }
            // The log proves both actions ran only at commit, in recording order.
            Assert.Equal(new[] { 1, 2 }, log);

            manager.Undo();
            // A single undo reverts both actions in reverse order, logging 1 and then 0.
            Assert.Equal(new[] { 1, 2, 1, 0 }, log);
            Assert.False(manager.CanUndo);

            var discarded = VTransaction.Create(manager);
            manager.RecordAction(new VChangePropertyAction<int>(0, 7, log.Add));
            // After Discard, no step is recorded and recording has ended.
            discarded.Discard();
            Assert.False(manager.CanUndo);
            Assert.False(manager.IsTransactionRecording);
        }
    }
}
