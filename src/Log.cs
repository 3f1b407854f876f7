/*
 * Sends log messages to a list of ILogger sinks and builds a tree of named sub-logs under a root
 * Log. A sub-log first hands each message to its parent with its own name put in front of the
 * tags, and then writes it to its own sinks, so the chain repeats up to the root. The root's sinks
 * therefore see every sub-log name, while a sub-log's sinks see only the names below it. Disposing
 * a Log disposes its own sinks and makes later writes do nothing.
 */
using System.Collections.Generic;
using System.Linq;

namespace WELTERIA.Core
{
    public class Log : ILog
    {
        /// <summary>
        /// Sinks added here get messages written to this log and messages passed up from every
        /// sub-log below it.
        /// </summary>
        public void AddLogger(ILogger logger)
        {
            _loggers.Add(logger);
        }

        public virtual ILog Root => this;

        public virtual ILog Parent => null;

        /// <summary>
        /// The new sub-log starts with no sinks of its own and shares this log's Root; the generic
        /// form does the same, using the type's short Name as the tag.
        /// </summary>
        public ILog CreateSubLog(string name)
        {
            return new SubLog(this, name);
        }

        public ILog CreateSubLog<T>()
        {
            return new SubLog(this, typeof(T).Name);
        }

        public virtual void Debug(string message, params string[] tags)
        {
            WriteDebugToLoggers(message, tags);
        }

        public virtual void Info(string message, params string[] tags)
        {
            WriteInfoToLoggers(message, tags);
        }

        public virtual void Warning(string message, params string[] tags)
        {
            WriteWarningToLoggers(message, tags);
        }

        public virtual void Error(string message, params string[] tags)
        {
            WriteErrorToLoggers(message, tags);
        }

        /// <summary>
        /// These sequence overloads are what a sub-log calls on its parent; because they are
        /// virtual, a parent that is itself a sub-log adds its own name and passes the message on
        /// again.
        /// </summary>
        protected virtual void Debug(string message, IEnumerable<string> tags)
        {
            WriteDebugToLoggers(message, tags.ToArray());
        }

        protected virtual void Info(string message, IEnumerable<string> tags)
        {
            WriteInfoToLoggers(message, tags.ToArray());
        }

        protected virtual void Warning(string message, IEnumerable<string> tags)
        {
            WriteWarningToLoggers(message, tags.ToArray());
        }

        protected virtual void Error(string message, IEnumerable<string> tags)
        {
            WriteErrorToLoggers(message, tags.ToArray());
        }

        private void WriteDebugToLoggers(string message, string[] tags)
        {
            _loggers?.ForEach(l => l.WriteDebug(message, tags));
        }

        private void WriteInfoToLoggers(string message, string[] tags)
        {
            _loggers?.ForEach(l => l.WriteInfo(message, tags));
        }

        private void WriteWarningToLoggers(string message, string[] tags)
        {
            _loggers?.ForEach(l => l.WriteWarning(message, tags));
        }

        private void WriteErrorToLoggers(string message, string[] tags)
        {
            _loggers?.ForEach(l => l.WriteError(message, tags));
        }

        /// <summary>
        /// The field is cleared before the sinks are disposed, so writes made during or after
        /// disposal find no list; disposing a sub-log leaves its parent's sinks alone.
        /// </summary>
        public void Dispose()
        {
            var loggers = _loggers;
            _loggers = null;
            loggers?.ForEach(l => l.Dispose());
        }

        private class SubLog : Log
        {
            public SubLog(Log parent, string name)
            {
                // Root is copied from the parent, so every sub-log in one tree reports the same
                // top-level Log.
                Root = parent.Root;
                _parent = parent;
                _name = name;
            }

            public override ILog Root
            {
                get;
            }

            public override ILog Parent => _parent;

            /// <summary>
            /// Parent first, then own sinks. Trace root→A→B: B.Info("m", "x") calls A with [B, x];
            /// A sends [A, B, x] to the root's sinks and then [B, x] to its own; last, B's sinks
            /// get [x].
            /// </summary>
            public override void Debug(string message, params string[] tags)
            {
                _parent.Debug(message, AddNameToTagList(tags));
                base.Debug(message, tags);
            }

            public override void Info(string message, params string[] tags)
            {
                _parent.Info(message, AddNameToTagList(tags));
                base.Info(message, tags);
            }

            public override void Warning(string message, params string[] tags)
            {
                _parent.Warning(message, AddNameToTagList(tags));
                base.Warning(message, tags);
            }

            public override void Error(string message, params string[] tags)
            {
                _parent.Error(message, AddNameToTagList(tags));
                base.Error(message, tags);
            }

            protected override void Debug(string message, IEnumerable<string> tags)
            {
                _parent.Debug(message, AddNameToTagList(tags));
                base.Debug(message, tags);
            }

            protected override void Info(string message, IEnumerable<string> tags)
            {
                _parent.Info(message, AddNameToTagList(tags));
                base.Info(message, tags);
            }

            protected override void Warning(string message, IEnumerable<string> tags)
            {
                _parent.Warning(message, AddNameToTagList(tags));
                base.Warning(message, tags);
            }

            protected override void Error(string message, IEnumerable<string> tags)
            {
                _parent.Error(message, AddNameToTagList(tags));
                base.Error(message, tags);
            }

            /// <summary>
            /// A new list is built with the name first, so the caller's tag array is left
            /// unchanged.
            /// </summary>
            private List<string> AddNameToTagList(IEnumerable<string> tags)
            {
                var list = new List<string> {_name};
                list.AddRange(tags);
                return list;
            }

            private readonly Log _parent;
            private readonly string _name;
        }

        private List<ILogger> _loggers = new List<ILogger>();
    }
}
