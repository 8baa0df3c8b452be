/*
 * Collects the outcome of a diagnostic check: separate lists of warnings, errors and critical
 * messages, plus a verdict and a translated label. Setting ResultVerdict rewrites Text for every
 * enum value. ProcessMessage changes the verdict only when addText is true, so callers either pass
 * true or recompute the verdict afterwards from HasWarning, HasError and HasCritical. ClearAll
 * empties the lists but leaves the verdict and Text alone.
 */
using System;
using System.Collections.Generic;


namespace Alnotor.Requirements.Problems
{
    public class CheckResult
    {
        public enum DiagnosticsVerdict
        {
            OK,
            Fixed,
            Warning,
            Error,
            /// <summary>
            /// Shares the Error label; no case gives it text of its own.
            /// </summary>
            WarningOrError
        }

        private DiagnosticsVerdict resultVerdict;
        /// <summary>
        /// The setter maps each verdict to a translated label in Text; a value outside the enum
        /// leaves Text unchanged.
        /// </summary>
        public CheckResult.DiagnosticsVerdict ResultVerdict
        {
            get
            {
                return resultVerdict;
            }
            set
            {
                resultVerdict = value;
                switch (resultVerdict)
                {
                    case DiagnosticsVerdict.OK:
                        Text = MultiLang.TR.Translate("AV4Pfg-123", "OK");                        
                        break;
                    case DiagnosticsVerdict.Fixed:
                        Text = MultiLang.TR.Translate("AV4Pfw-124", "Corrected"); 
                        break;
                    case DiagnosticsVerdict.Warning:
                        Text = MultiLang.TR.Translate("AV4PgA-125", "Warning");            
                        break;
                    case DiagnosticsVerdict.Error:
                        Text = MultiLang.TR.Translate("AV4LPA-51", "Error");
                        break;
                    case DiagnosticsVerdict.WarningOrError:
                        Text = MultiLang.TR.Translate("AV4LPA-51", "Error");
                        break;
                }
            }
        }

        private readonly List<string> _errors;
        private readonly List<string> _critical;
        private readonly List<string> _warnings;

        public CheckResult()
        {
            _errors = new List<string>();
            _warnings = new List<string>();
            _critical = new List<string>();
            // Going through the property gives a new result the OK label in Text.
            ResultVerdict = DiagnosticsVerdict.OK;
        }

        public void ClearAll()
        {
            _warnings.Clear();
            _errors.Clear();
            _critical.Clear();
        }

        /// <summary>
        /// Appends the other result's messages to the matching lists; this result's verdict and
        /// Text are not updated.
        /// </summary>
        public void Combine(CheckResult checkResult)
        {
            if (checkResult.HasWarning)
                _warnings.AddRange(checkResult._warnings);

            if (checkResult.HasError)
                _errors.AddRange(checkResult._errors);
            
            if(checkResult.HasCritical)
                _critical.AddRange(checkResult._critical);
        }

        #region Error

        public bool HasError { get { return _errors.Count > 0; } }
        /// <summary>
        /// Returns the live list, so messages added later also appear through a reference obtained
        /// earlier.
        /// </summary>
        public IEnumerable<string> Errors
        {
            get { return _errors; }
        }
        #endregion

        #region Critical

        public bool HasCritical { get { return _critical.Count > 0; } }
        public IEnumerable<string> Critical
        {
            get { return _critical; }
        }
        #endregion

        /// <summary>
        /// A null or empty message still yields an Error verdict, just with no stored text.
        /// </summary>
        public static CheckResult CreateError(string message)
        {
            var checkResult = new CheckResult();
            checkResult.ResultVerdict = CheckResult.DiagnosticsVerdict.Error;
            if (!string.IsNullOrEmpty(message))
                checkResult._errors.Add(message);
            return checkResult;
        }

        /// <summary>
        /// Built on CreateError, so the verdict is Error and a non-empty message appears in both
        /// the error and critical lists.
        /// </summary>
        public static CheckResult CreateErrorCritical(string message)
        {
            var checkResult = CreateError(message);
            if (!string.IsNullOrEmpty(message))
                checkResult._critical.Add(message);
            return checkResult;
        }

        public static CheckResult CreateWarning(string message)
        {
            var checkResult = new CheckResult();
            checkResult.ResultVerdict = CheckResult.DiagnosticsVerdict.Warning;
            if (!string.IsNullOrEmpty(message))
                checkResult._warnings.Add(message);
            return checkResult;
        }

        public enum MessageType { Error, Warning, Critical };

        public void ProcessMessage(string message, MessageType type, bool addText = false)
        {
            switch (type)
            {
                case MessageType.Error:
                    _errors.Add(message);
                    if (addText)
                        ResultVerdict = DiagnosticsVerdict.Error;
                    break;
                case MessageType.Critical:
                    // Critical messages are also stored as errors, so HasError is true for them
                    // too.
                    _errors.Add(message);
                    _critical.Add(message);
                    if (addText)
                        ResultVerdict = DiagnosticsVerdict.Error;
                    break;
                case MessageType.Warning:
                    _warnings.Add(message);
                    if (addText)
                        ResultVerdict = DiagnosticsVerdict.Warning;
                    break;
                // Values outside the three message types are ignored.
                default:
                    break;
            }
        }

        #region Text

        /// <summary>
        /// Has a public setter; whatever is assigned here is overwritten the next time
        /// ResultVerdict is set.
        /// </summary>
        public String Text { get; set; }

        #endregion

        #region Warning

        public bool HasWarning { get { return _warnings.Count > 0; } }
        public IEnumerable<string> Warnings
        {
            get { return _warnings; }
        }

        #endregion

        /// <summary>
        /// True when any list holds a message, regardless of the verdict.
        /// </summary>
        public bool HasAny { get { return (HasWarning || HasError || HasCritical); } }
    }
}
