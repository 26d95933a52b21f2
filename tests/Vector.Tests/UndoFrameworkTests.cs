using System.Collections.Generic;
using Vector.Reusable.UndoFramework.Core;
using Vector.Reusable.UndoFramework.Extensions;
using Xunit;

namespace Vector.Tests
{
    public class UndoFrameworkTests
    {
        private int mValue;

        private VChangePropertyAction<int> Change(int newValue)
        {
            return new VChangePropertyAction<int>(mValue, newValue, val => mValue = val);
        }

        [Fact]
        public void ActionManager_UndoesAndRedoesRecordedActions()
        {
            var manager = new VActionManager();
            manager.RecordAction(Change(1));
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
            manager.Undo();
            Assert.Equal(1, mValue);
        }

        [Fact]
        public void ActionManager_SkipsActionsWithoutChanges()
        {
            var manager = new VActionManager();
            manager.RecordAction(Change(0));
            Assert.False(manager.CanUndo);
        }

        [Fact]
        public void Transaction_CommitRecordsOneStep_DiscardRecordsNothing()
        {
            var manager = new VActionManager();
            var log = new List<int>();
            using (var transaction = VTransaction.Create(manager))
            {
                // Actions recorded inside a transaction are collected, not executed.
                manager.RecordAction(new VChangePropertyAction<int>(0, 1, log.Add));
                manager.RecordAction(new VChangePropertyAction<int>(1, 2, log.Add));
                Assert.Equal(2, transaction.ActionCount);
                Assert.Throws<VUndoRedoException>(() => VTransaction.Create(manager));
            }
            Assert.Equal(new[] { 1, 2 }, log);

            manager.Undo();
            Assert.Equal(new[] { 1, 2, 1, 0 }, log);
            Assert.False(manager.CanUndo);

            var discarded = VTransaction.Create(manager);
            manager.RecordAction(new VChangePropertyAction<int>(0, 7, log.Add));
            discarded.Discard();
            Assert.False(manager.CanUndo);
            Assert.False(manager.IsTransactionRecording);
        }
    }
}
