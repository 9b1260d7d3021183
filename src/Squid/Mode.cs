/*
 * Puzzle progress states, numbered 0 to 3 in declaration order.
 */
namespace Squid
{
    namespace Puzzle
    {
        public enum Mode { Waiting, Begin, InProgress, Complete, }
    }
}
