/*
 * Evaluates label expressions, chiefly glyph visibility conditions, in a temporary action session.
 * The session is derived from the active one and preloaded with named values. Each constructor
 * declares the variable names first and then assigns the values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alnotor.Warehouse;
using Alnotor.Parsing;
namespace Alnotor.Printing.Labels
{
    public class GlyphVisibleEvaluator
    {
        ActionSession session;

        /// <summary>
        /// An empty expression yields true; evaluation errors are logged and rethrown.
        /// </summary>
        public object EvaluateExpression(string expression)
        {
            if (string.IsNullOrEmpty(expression))
            {
                return true;
            }
            try
            {
                return SessionHelper.EvaluateExpression(expression, session);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// Treats the glyph as visible when the expression is empty, when the result is not a bool,
        /// or when evaluation throws.
        /// </summary>
        public bool EvalVisible(string glyphVisible)
        {
            if (string.IsNullOrEmpty(glyphVisible))
            {
                return true;
            }
            try
            {
                bool? visible = SessionHelper.EvaluateExpression(glyphVisible, session) as bool?;
                if (visible.HasValue)
                {
                    return visible.Value;
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                return true;
            }            
        }

        /// <summary>
        /// Values are assigned by position, so values must be at least as long as keys.
        /// </summary>
        public GlyphVisibleEvaluator(string[] keys, object[] values)
        {
            this.session = new ActionSessionTemp(ActionSession.ActiveSession, keys);
            for (int i = 0; i < keys.Length; i++)
            {
                session.SetVariableValue(keys[i], values[i]);
            }
        }

        public GlyphVisibleEvaluator(Dictionary<string, object> dict)
        {
            this.session = new ActionSessionTemp(ActionSession.ActiveSession, dict.Keys.ToArray());
            foreach (var item in dict)
            {
                session.SetVariableValue(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Declares RepetitivePartName as an extra session variable without assigning it a value.
        /// </summary>
        public GlyphVisibleEvaluator(Dictionary<string, object> dict, string RepetitivePartName)
        {
            var keys = new List<string>(dict.Keys);
            keys.Add(RepetitivePartName);
            this.session = new ActionSessionTemp(ActionSession.ActiveSession, keys.ToArray());
            foreach (var item in dict)
            {
                session.SetVariableValue(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Assigns one session variable, such as the extra name declared by the third constructor.
        /// </summary>
        public void SetValue(string key, object value)
        {
            session.SetVariableValue(key, value);
        }
    }
}
