/*
 * Declares the enum Mode with three values: RAD, DEG and GRAD.
 */
namespace MathParser
{
    public enum Mode
    { 
        RAD,
        DEG,
        GRAD
    }
}
