/*
 * Implements IMath by forwarding every operation to one shared GenericMath instance. Only Multiply
 * adds a rule of its own: it returns null when either operand is null, before GenericMath is
 * called. All other operations hand their operands to GenericMath as they are, null included.
 * Results, exceptions and type handling therefore come from GenericMath.
 */
using System;
using Alnotor.Common;
using Alnotor.Parsing;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Интерпретатор математических функций
    /// </summary>
    class Math : IMath
    {
        /// <summary>
        /// One instance is shared by all Math objects; this class keeps no state of its own.
        /// </summary>
        static GenericMath genMath = new GenericMath();

        public Math() : base() { }
        
        /// <summary>
        /// Null operands reach GenericMath here, unlike in Multiply.
        /// </summary>
        public object Add(object left, object right)
        {
            return genMath.Add(left, right);
        }

        public object Substract(object left, object right)
        {
            return genMath.Substract(left, right);
        }

        public object Multiply(object left, object right)
        {
            // Multiply(null, 5) returns null without calling GenericMath; so does Multiply(5,
            // null).
            if (left == null)
                return null;
            if (right == null)
                return null;
            return genMath.Multiply(left, right);
        }

        public object Divide(object left, object right)
        {
            return genMath.Divide(left, right);
        }

        public object Mod(object left, object right)
        {
            return genMath.Mod(left, right);
        }

        /// <summary>
        /// Returns object rather than bool, so comparison results take whatever type GenericMath
        /// produces.
        /// </summary>
        public object Equals(object left, object right)
        {
            return genMath.Equals(left, right);
        }

        public object NotEquals(object left, object right)
        {
            return genMath.NotEquals(left, right);
        }

        /// <summary>
        /// The ordering comparisons below follow the same pattern of passing left and right
        /// straight through.
        /// </summary>
        public object IsGreaterThan(object left, object right)
        {
            return genMath.IsGreaterThan(left, right);
        }

        public object IsGreaterOrEquals(object left, object right)
        {
            return genMath.IsGreaterOrEquals(left, right);
        }

        public object IsLowerThan(object left, object right)
        {
            return genMath.IsLowerThan(left, right);
        }

        public object IsLowerOrEquals(object left, object right)
        {
            return genMath.IsLowerOrEquals(left, right);
        }

        /// <summary>
        /// BinaryOr and BinaryAnd are separate from LogicalOr and LogicalAnd further down.
        /// </summary>
        public object BinaryOr(object left, object right)
        {
            return genMath.BinaryOr(left, right);
        }

        public object BinaryAnd(object left, object right)
        {
            return genMath.BinaryAnd(left, right);
        }

        /// <summary>
        /// Mirrors GenericMath's flag, so this class reports logical support exactly when
        /// GenericMath does.
        /// </summary>
        public bool LogicImplemented
        {
            get { return genMath.LogicImplemented; }            
        }

        /// <summary>
        /// Called regardless of LogicImplemented; the outcome depends on GenericMath.
        /// </summary>
        public object LogicalAnd(object left, object right)
        {
            return genMath.LogicalAnd(left, right);
        }

        public object LogicalOr(object left, object right)
        {
            return genMath.LogicalOr(left, right);
        }
    }
}
