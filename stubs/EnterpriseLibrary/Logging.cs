// Stand-in for Enterprise Library 6 Logging: a static logger writing formatted entries through the configured
// sources' trace listeners; only the members DalveTro calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogEntry
    {
        public object Message { get; set; }

        public DateTime TimeStamp { get; set; }
    }

    public static class Logger
    {
        private static LogWriter _writer;

        public static void SetLogWriter(LogWriter logWriter, bool throwIfSet = true)
        {
            if (_writer != null && throwIfSet)
                throw new InvalidOperationException("The log writer is already set.");
            _writer = logWriter;
        }

        public static void Reset()
        {
            var writer = _writer;
            _writer = null;
            if (writer != null)
                writer.Dispose();
        }

        public static void Write(object message)
        {
            if (_writer == null)
                throw new InvalidOperationException("The log writer has not been set.");
            _writer.Write(new LogEntry { Message = message, TimeStamp = DateTime.UtcNow });
        }
    }

    public class LogWriter : IDisposable
    {
        private readonly LoggingConfiguration _config;

        public LogWriter(LoggingConfiguration config)
        {
            _config = config;
        }

        public void Write(LogEntry entry)
        {
            // Every entry goes to every source, whatever the source's name, whereas Enterprise
            // Library sends an entry only to the sources whose names match its categories.
            foreach (var source in _config.Sources)
                source.Write(entry);
        }

        public void Dispose()
        {
            foreach (var source in _config.Sources)
                source.Dispose();
        }
    }

    public class LogSource : IDisposable
    {
        private readonly List<TraceListener> _listeners = new List<TraceListener>();

        public LogSource(string name, SourceLevels level, bool autoFlush)
        {
            Name = name;
            Level = level;
            AutoFlush = autoFlush;
        }

        public string Name { get; private set; }

        public SourceLevels Level { get; private set; }

        public bool AutoFlush { get; private set; }

        public void AddTraceListener(TraceListener listener)
        {
            _listeners.Add(listener);
        }

        internal void Write(LogEntry entry)
        {
            // Only Off silences a source here, whereas in Enterprise Library the level also
            // filters each entry by its severity, which is Information for a plain message.
            if (Level == SourceLevels.Off)
                return;
            foreach (var listener in _listeners)
            {
                lock (listener)
                {
                    listener.TraceData(new TraceEventCache(), Name, TraceEventType.Information, 0, entry);
                    if (AutoFlush)
                        listener.Flush();
                }
            }
        }

        public void Dispose()
        {
            foreach (var listener in _listeners)
                listener.Dispose();
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    // DalveTro imports this namespace and uses nothing from it.
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LoggingConfiguration
    {
        private readonly List<LogSource> _sources = new List<LogSource>();

        public IEnumerable<LogSource> Sources
        {
            get { return _sources; }
        }

        public LogSource AddLogSource(string name, SourceLevels level, bool autoFlush)
        {
            var source = new LogSource(name, level, autoFlush);
            _sources.Add(source);
            return source;
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Formatters
{
    public interface ILogFormatter
    {
        string Format(LogEntry entry);
    }

    /// <summary>Fills a template's {message} and {timestamp} / {timestamp(local:FORMAT)} / {timestamp(FORMAT)} tokens.</summary>
    public class TextFormatter : ILogFormatter
    {
        /// <summary>
        /// Only the message and timestamp tokens are filled here, and any other token, such as
        /// {newline} or {category}, which Enterprise Library's TextFormatter fills, stays in the
        /// text as written.
        /// </summary>
        private static readonly Regex Token = new Regex(@"\{(message|timestamp)(?:\((local:)?([^)]*)\))?\}");
        private readonly string _template;

        public TextFormatter(string template)
        {
            _template = template;
        }

        public string Format(LogEntry entry)
        {
            return Token.Replace(_template, m =>
            {
                if (m.Groups[1].Value == "message")
                    return Convert.ToString(entry.Message);
                var time = m.Groups[2].Success ? entry.TimeStamp.ToLocalTime() : entry.TimeStamp;
                return m.Groups[3].Success && m.Groups[3].Value.Length > 0 ? time.ToString(m.Groups[3].Value) : time.ToString();
            });
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners
{
    /// <summary>Appends each formatted entry, between the header and footer lines, to a file.</summary>
    public class FlatFileTraceListener : TraceListener
    {
        private readonly string _fileName;
        private readonly string _header;
        private readonly string _footer;
        private readonly ILogFormatter _formatter;

        public FlatFileTraceListener(string fileName, string header, string footer, ILogFormatter formatter)
        {
            _fileName = fileName;
            _header = header;
            _footer = footer;
            _formatter = formatter;
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            var entry = data as LogEntry;
            WriteLine(entry != null && _formatter != null ? _formatter.Format(entry) : Convert.ToString(data));
        }

        public override void Write(string message)
        {
            Append(message);
        }

        public override void WriteLine(string message)
        {
            var text = string.Empty;
            if (!string.IsNullOrEmpty(_header))
                text += _header + Environment.NewLine;
            text += message + Environment.NewLine;
            if (!string.IsNullOrEmpty(_footer))
                text += _footer + Environment.NewLine;
            Append(text);
        }

        private void Append(string text)
        {
            // A relative file name is taken against the current directory here, whereas Enterprise
            // Library roots it at the application's base directory.
            var folder = Path.GetDirectoryName(_fileName);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.AppendAllText(_fileName, text);
        }
    }
}
