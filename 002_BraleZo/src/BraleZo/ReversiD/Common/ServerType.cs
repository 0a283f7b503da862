/*
 * Server targets listed by name; values count up from zero in declaration order, so QA9 is 9,
 * QA100 is 10 and QA999 is 26.
 */
namespace BraleZo.ReversiD.Common
{
    public enum ServerType
    {
        QA0,
        QA1,
        QA2,
        QA3,
        QA4,
        QA5,
        QA6,
        QA7,
        QA8,
        QA9,
        QA100,
        QA101,
        QA102,
        QA103,
        QA104,
        QA105,
        QA106,
        QA107,
        QA108,
        QA109,
        QA110,
        QA111,
        QA112,
        QA113,
        QA114,
        QA115,
        QA999,
    }
}
