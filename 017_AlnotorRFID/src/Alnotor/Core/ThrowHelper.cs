using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace Alnotor.Core
{
    /// <summary>
    /// Provides methods for throwing exceptions.
    /// </summary>
    [DebuggerStepThrough]
    [DebuggerNonUserCode]
    public static class ThrowHelper
    {
        /// <summary>
        /// Describes a methods which using for throwing argument exceptions.
        /// </summary>
        [DebuggerStepThrough]
        [DebuggerNonUserCode]
        public static class Argument
        {
            /// <summary>
            /// Throws an <see cref="ArgumentException"/> containing the specified message.
            /// </summary>
            /// <param name="paramName">The name of the parameter causing the exception.</param>
            /// <param name="message">The message to be assigned to the exception.</param>
            /// <exception cref="ArgumentException"/>
            public static void Throw(string paramName, string message)
            {
                throw new ArgumentException(message, paramName);
            }

            /// <summary>
            /// Checks that the specified value is not <c>null</c> and not empty.
            /// If value equals to <c>null</c> then <see cref="ArgumentNullException"/> will thrown.
            /// Otherwise if value is empty then <see cref="ArgumentException"/> will thrown.
            /// </summary>
            /// <param name="paramName">The name of the parameter being checked.</param>
            /// <param name="paramValue">The value of the parameter being checked.</param>
            /// <exception cref="ArgumentException"/>
            /// <exception cref="ArgumentNullException"/>
            public static void NotNullOrEmpty(string paramName, string paramValue)
            {
                ArgumentNull.NotNull(paramName, paramValue);

                if (String.IsNullOrEmpty(paramValue))
                {
                    Throw(paramName, Properties.Resources.ThrowHelper_Argument_NotNullOrEmpty_ExceptionText);
                }
            }

            /// <summary>
            /// Checks that the specified value is not <c>null</c> and not empty.
            /// If value equals to <c>null</c> then <see cref="ArgumentNullException"/> will thrown.
            /// Otherwise if value is empty then <see cref="ArgumentException"/> will thrown.
            /// </summary>
            /// <typeparam name="TSource">The type of the elements of source.</typeparam>
            /// <param name="paramName">The name of the parameter being checked.</param>
            /// <param name="paramValue">The value of the parameter being checked.</param>
            /// <exception cref="ArgumentException"/>
            /// <exception cref="ArgumentNullException"/>
            public static void NotNullOrEmpty<TSource>(string paramName, IEnumerable<TSource> paramValue)
            {
                ArgumentNull.NotNull(paramName, paramValue);

                if (!paramValue.Any())
                {
                    Throw(paramName, Properties.Resources.ThrowHelper_Argument_NotNullOrEmptyT_ExceptionText);
                }
            }
        }

        /// <summary>
        /// Describes a methods which using for throwing argument null exceptions.
        /// </summary>
        [DebuggerStepThrough]
        [DebuggerNonUserCode]
        public static class ArgumentNull
        {
            /// <summary>
            /// Throws an <see cref="ArgumentNullException"/> containing the name of the param.
            /// </summary>
            /// <param name="paramName">The name of the parameter causing the exception.</param>
            /// <exception cref="ArgumentNullException"/>
            public static void Throw(string paramName)
            {
                throw new ArgumentNullException(paramName);
            }

            /// <summary>
            /// Checks that the specified value is not <c>null</c>.
            /// If value equals to <c>null</c> then <see cref="ArgumentNullException"/> will thrown.
            /// </summary>
            /// <typeparam name="T">The type of the specified value.</typeparam>
            /// <param name="paramName">The name of the parameter being checked.</param>
            /// <param name="paramValue">The value of the parameter being checked.</param>
            /// <returns>The specified value.</returns>
            /// <exception cref="ArgumentNullException"/>
            public static T NotNull<T>(string paramName, T paramValue)
            {
                if (paramValue == null)
                {
                    Throw(paramName);
                }
                return paramValue;
            }
        }

        /// <summary>
        /// Describes a methods which using for throwing argument out of range exceptions.
        /// </summary>
        [DebuggerStepThrough]
        [DebuggerNonUserCode]
        public static class ArgumentOutOfRange
        {
            /// <summary>
            /// Throws an <see cref="ArgumentOutOfRangeException"/> containing the value of the param and specified message.
            /// </summary>
            /// <param name="paramName">The name of the parameter causing the exception.</param>
            /// <param name="paramValue">The value of the param causing the exception.</param>
            /// <param name="message">The message to be assigned the exception.</param>
            /// <exception cref="ArgumentOutOfRangeException"/>
            public static void Throw(string paramName, Object paramValue, string message)
            {
                throw new ArgumentOutOfRangeException(paramName, paramValue, message);
            }

            /// <summary>
            /// Checks that the specified value is equals to the specified right value.
            /// If value isn't equals to the right value then <see cref="ArgumentOutOfRangeException"/> will be thrown.
            /// </summary>
            /// <typeparam name="T">The type of the specified values.</typeparam>
            /// <param name="paramName">The name of the parameter being checked.</param>
            /// <param name="paramValue">The value of the parameter being checked.</param>
            /// <param name="rightValue">The value of right param.</param>
            /// <exception cref="ArgumentOutOfRangeException"/>
            public static void Equal<T>(string paramName, T paramValue, T rightValue)
            {
                if (!EqualityComparer<T>.Default.Equals(paramValue, rightValue))
                {
                    Throw(paramName, paramValue,
                          String.Format(Properties.Resources.ThrowHelper_ArgumentOutOfRange_Equal_ExceptionText,
                                        rightValue));
                }
            }

            /// <summary>
            /// Checks that the specified value is not equals to the wrong value.
            /// If value is equals to the wrong value then <see cref="ArgumentOutOfRangeException"/> will be thrown.
            /// </summary>
            /// <typeparam name="T">The type of the specified values.</typeparam>
            /// <param name="paramName">The name of the parameter being checked.</param>
            /// <param name="paramValue">The value of the parameter being checked.</param>
            /// <param name="wrongValue">The value of wrong param.</param>
            /// <exception cref="ArgumentOutOfRangeException"/>
            public static void NotEqual<T>(string paramName, T paramValue, T wrongValue)
            {
                if (EqualityComparer<T>.Default.Equals(paramValue, wrongValue))
                {
                    Throw(paramName, paramValue,
                          String.Format(Properties.Resources.ThrowHelper_ArgumentOutOfRange_NotEqual_ExceptionText,
                                        wrongValue));
                }
            }

            /// <summary>
            /// Checks that the specified value is greater than the specified minimum value.
            /// If value isn't greater than the minimum value then <see cref="ArgumentOutOfRangeException"/> will be thrown.
            /// </summary>
            /// <typeparam name="T">The type of the specified values.</typeparam>
            /// <param name="paramName">The name of the parameter being checked.</param>
            /// <param name="paramValue">The value of the parameter being checked.</param>
            /// <param name="minValue">The value of minimum value.</param>
            /// <exception cref="ArgumentOutOfRangeException"/>
            public static void Greater<T>(string paramName, T paramValue, T minValue)
            {
                if (Comparer<T>.Default.Compare(paramValue, minValue) <= 0)
                {
                    Throw(paramName, paramValue,
                          String.Format(Properties.Resources.ThrowHelper_ArgumentOutOfRange_Greater_ExceptionText, minValue));
                }
            }

            /// <summary>
            /// Checks that the specified value is greater or equals to the specified minimum value.
            /// If value is less than the minimum value then <see cref="ArgumentOutOfRangeException"/> will be thrown.
            /// </summary>
            /// <typeparam name="T">The type of the specified values.</typeparam>
            /// <param name="paramName">The name of the parameter being checked.</param>
            /// <param name="paramValue">The value of the parameter being checked.</param>
            /// <param name="minValue">The value of minimum value.</param>
            /// <exception cref="ArgumentOutOfRangeException"/>
            public static void GreaterOrEquals<T>(string paramName, T paramValue, T minValue)
            {
                if (Comparer<T>.Default.Compare(paramValue, minValue) < 0)
                {
                    Throw(paramName, paramValue,
                          String.Format(Properties.Resources.ThrowHelper_ArgumentOutOfRange_GreaterOrEquals_ExceptionText,
                                        minValue));
                }
            }

            /// <summary>
            /// Checks that the specified value is less than the specified maximum value.
            /// If value isn't less than the maximum value then <see cref="ArgumentOutOfRangeException"/> will be thrown.
            /// </summary>
            /// <typeparam name="T">The type of the specified values.</typeparam>
            /// <param name="paramName">The name of the parameter being checked.</param>
            /// <param name="paramValue">The value of the parameter being checked.</param>
            /// <param name="maxValue">The value of maximum value.</param>
            /// <exception cref="ArgumentOutOfRangeException"/>
            public static void Less<T>(string paramName, T paramValue, T maxValue)
            {
                if (Comparer<T>.Default.Compare(paramValue, maxValue) >= 0)
                {
                    Throw(paramName, paramValue,
                          String.Format(Properties.Resources.ThrowHelper_ArgumentOutOfRange_Less_ExceptionText, maxValue));
                }
            }

            /// <summary>
            /// Checks that the specified value is less or equals to the specified maximum value.
            /// If value is greater than the maximum value then <see cref="ArgumentOutOfRangeException"/> will be thrown.
            /// </summary>
            /// <typeparam name="T">The type of the specified values.</typeparam>
            /// <param name="paramName">The name of the parameter being checked.</param>
            /// <param name="paramValue">The value of the parameter being checked.</param>
            /// <param name="maxValue">The value of maximum value.</param>
            /// <exception cref="ArgumentOutOfRangeException"/>
            public static void LessOrEquals<T>(string paramName, T paramValue, T maxValue)
            {
                if (Comparer<T>.Default.Compare(paramValue, maxValue) > 0)
                {
                    Throw(paramName, paramValue,
                          String.Format(Properties.Resources.ThrowHelper_ArgumentOutOfRange_LessOrEquals_ExceptionText,
                                        maxValue));
                }
            }
        }
    }
}
