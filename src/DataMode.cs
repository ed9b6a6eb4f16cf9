/*
 * Lists the data modes; Text is its only member.
 */
namespace MeterView
{
    public enum DataMode
    {
        Text
    }
}
