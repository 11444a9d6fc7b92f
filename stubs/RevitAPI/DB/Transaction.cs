// Stand-in for Revit's API (not Revit): transactions keep their status, roll back what was done since Start, and call failure preprocessors on commit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error, Proceed }

    public class Transaction : IDisposable
    {
        readonly Document doc;
        int mark;
        TransactionStatus status = TransactionStatus.Uninitialized;
        FailureHandlingOptions options = new FailureHandlingOptions();
        string name;

        public Transaction(Document document) { doc = document; name = ""; }
        public Transaction(Document document, string name)
        {
            if (name == "") throw new Autodesk.Revit.Exceptions.ArgumentException("The name argument is an empty string.");
            doc = document; this.name = name;
        }

        public bool IsValidObject => true;
        public string GetName() => name;
        public void SetName(string value) { name = value; }
        public TransactionStatus GetStatus() => status;
        public bool HasStarted() => status == TransactionStatus.Started;
        public bool HasEnded() => status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;
        public FailureHandlingOptions GetFailureHandlingOptions() => options;
        public void SetFailureHandlingOptions(FailureHandlingOptions value) { options = value; }

        public TransactionStatus Start(string transactionName) { name = transactionName; return Start(); }

        public TransactionStatus Start()
        {
            if (status == TransactionStatus.Started) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has already been started.");
            if (doc.openScopes.OfType<Transaction>().Any()) throw new Autodesk.Revit.Exceptions.InvalidOperationException("Starting a transaction while another transaction is open is not permitted.");
            mark = doc.undoLog.Count;
            firstNewId = doc.nextId;
            doc.openScopes.Add(this);
            return status = TransactionStatus.Started;
        }

        long firstNewId;

        public TransactionStatus Commit() => Commit(options);

        public TransactionStatus Commit(FailureHandlingOptions failureOptions)
        {
            if (status != TransactionStatus.Started) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started.");
            var accessor = new FailuresAccessor(doc, this);
            var pre = failureOptions.preprocessor;
            if (pre != null && pre.PreprocessFailures(accessor) == FailureProcessingResult.ProceedWithRollBack) return RollBack();
            if (doc.Application?.RaiseFailuresProcessing(accessor) == FailureProcessingResult.ProceedWithRollBack) return RollBack();
            if (accessor.messages.Any(m => m.GetSeverity() == FailureSeverity.Error)) return RollBack();
            doc.openScopes.Remove(this);
            status = TransactionStatus.Committed;
            doc.Application?.RaiseDocumentChanged(() => new Autodesk.Revit.DB.Events.DocumentChangedEventArgs(doc, doc.elements.Keys.Where(id => id >= firstNewId).Select(id => new ElementId(id)).ToList()));
            return status;
        }

        public TransactionStatus RollBack() => RollBack(options);

        public TransactionStatus RollBack(FailureHandlingOptions failureOptions)
        {
            if (status != TransactionStatus.Started) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started.");
            doc.UndoTo(mark);
            doc.openScopes.Remove(this);
            return status = TransactionStatus.RolledBack;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
        }
    }

    public class SubTransaction : IDisposable
    {
        readonly Document doc;
        int mark;
        TransactionStatus status = TransactionStatus.Uninitialized;
        public SubTransaction(Document document) { doc = document; }
        public TransactionStatus GetStatus() => status;
        public bool HasStarted() => status == TransactionStatus.Started;
        public bool HasEnded() => status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;
        public TransactionStatus Start()
        {
            if (!doc.IsModifiable) throw new Autodesk.Revit.Exceptions.InvalidOperationException("A sub-transaction needs an open transaction.");
            mark = doc.undoLog.Count;
            doc.openScopes.Add(this);
            return status = TransactionStatus.Started;
        }
        public TransactionStatus Commit() { doc.openScopes.Remove(this); return status = TransactionStatus.Committed; }
        public TransactionStatus RollBack() { doc.UndoTo(mark); doc.openScopes.Remove(this); return status = TransactionStatus.RolledBack; }
        public void Dispose() { if (status == TransactionStatus.Started) RollBack(); }
    }

    public class TransactionGroup : IDisposable
    {
        readonly Document doc;
        int mark;
        TransactionStatus status = TransactionStatus.Uninitialized;
        public TransactionGroup(Document document) : this(document, "") { }
        public TransactionGroup(Document document, string name) { doc = document; }
        public bool IsValidObject => true;
        public bool IsFailureHandlingForcedModal { get; set; }
        public TransactionStatus GetStatus() => status;
        public bool HasStarted() => status == TransactionStatus.Started;
        public bool HasEnded() => status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;
        public TransactionStatus Start(string name) => Start();
        public TransactionStatus Start()
        {
            if (doc.IsModifiable) throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction group cannot start inside a transaction.");
            mark = doc.undoLog.Count;
            doc.openScopes.Add(this);
            return status = TransactionStatus.Started;
        }
        public TransactionStatus Commit() { doc.openScopes.Remove(this); return status = TransactionStatus.Committed; }
        public TransactionStatus Assimilate() => Commit();
        public TransactionStatus RollBack()
        {
            if (doc.IsModifiable) throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction in the group is still open.");
            doc.UndoTo(mark);
            doc.openScopes.Remove(this);
            return status = TransactionStatus.RolledBack;
        }
        public void Dispose() { if (status == TransactionStatus.Started) RollBack(); }
    }

    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor preprocessor;
        internal bool clearAfterRollback, delayedMiniWarnings, forcedModal;
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor value) { preprocessor = value; return this; }
        public IFailuresPreprocessor GetFailuresPreprocessor() => preprocessor;
        public FailureHandlingOptions SetClearAfterRollback(bool value) { clearAfterRollback = value; return this; }
        public FailureHandlingOptions SetDelayedMiniWarnings(bool value) { delayedMiniWarnings = value; return this; }
        public FailureHandlingOptions SetForcedModalHandling(bool value) { forcedModal = value; return this; }
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public enum FailureProcessingResult { Continue, ProceedWithCommit, ProceedWithRollBack, WaitForUserInput }
    public enum FailureSeverity { None, Warning, Error, DocumentCorruption }
    public enum FailureResolutionType { Invalid, Default, DeleteElements, DetachElements, MoveElements, FixElements, UnlockConstraints }

    public class FailureDefinitionId
    {
        public FailureDefinitionId(Guid guid) { Guid = guid; }
        public Guid Guid { get; }
        public override bool Equals(object obj) => obj is FailureDefinitionId f && f.Guid == Guid;
        public override int GetHashCode() => Guid.GetHashCode();
        public static bool operator ==(FailureDefinitionId a, FailureDefinitionId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(FailureDefinitionId a, FailureDefinitionId b) => !(a == b);
    }

    /// <summary>The failures posted during a transaction; the stand-in's engine posts none by itself.</summary>
    public class FailuresAccessor
    {
        internal readonly List<FailureMessageAccessor> messages = new List<FailureMessageAccessor>();
        readonly Document doc;
        readonly Transaction transaction;
        internal FailuresAccessor(Document document, Transaction transaction) { doc = document; this.transaction = transaction; }
        public Document GetDocument() => doc;
        public string GetTransactionName() => transaction.GetName();
        public IList<FailureMessageAccessor> GetFailureMessages() => messages.ToList();
        public IList<FailureMessageAccessor> GetFailureMessages(FailureSeverity severity) => messages.Where(m => m.GetSeverity() == severity).ToList();
        public FailureSeverity GetSeverity() => messages.Count == 0 ? FailureSeverity.None : messages.Max(m => m.GetSeverity());
        public void DeleteWarning(FailureMessageAccessor message) { messages.Remove(message); }
        public void DeleteAllWarnings() { messages.RemoveAll(m => m.GetSeverity() == FailureSeverity.Warning); }
        public void ResolveFailure(FailureMessageAccessor message) { messages.Remove(message); }
        public void ResolveFailures(IList<FailureMessageAccessor> list) { foreach (var m in list) messages.Remove(m); }
        public void DeleteElements(IList<ElementId> ids) { doc.Delete(ids.ToList()); }
        public bool IsFailureResolutionPermitted(FailureMessageAccessor message) => true;
    }

    /// <summary>The ids of the failures the add-in tells apart.</summary>
    public static class BuiltInFailures
    {
        public static class GeneralFailures { public static FailureDefinitionId DuplicateValue { get; } = new FailureDefinitionId(new Guid("5f4c3c3e-0c2a-4b8e-9a51-6b0b5a3b7a01")); }
        public static class OverlapFailures { public static FailureDefinitionId DuplicateInstances { get; } = new FailureDefinitionId(new Guid("5f4c3c3e-0c2a-4b8e-9a51-6b0b5a3b7a02")); }
        public static class JoinElementsFailures { public static FailureDefinitionId CannotJoinElementsError { get; } = new FailureDefinitionId(new Guid("5f4c3c3e-0c2a-4b8e-9a51-6b0b5a3b7a03")); }
    }

    public class FailureMessageAccessor
    {
        readonly FailureSeverity severity;
        readonly string description;
        readonly List<ElementId> failing;
        internal FailureMessageAccessor(FailureSeverity severity, string description, IEnumerable<ElementId> failing) { this.severity = severity; this.description = description; this.failing = failing.ToList(); }
        public FailureSeverity GetSeverity() => severity;
        public string GetDescriptionText() => description;
        public FailureDefinitionId GetFailureDefinitionId() => new FailureDefinitionId(Guid.Empty);
        public IList<ElementId> GetFailingElementIds() => failing.ToList();
        public bool HasResolutions() => false;
        public void SetCurrentResolutionType(FailureResolutionType type) { }
    }
}
