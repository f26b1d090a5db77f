// Stand-in (see AnswerInput.cs): the staff kinds whose names the keyboard is asked for
// (031 DispenserWindow keys its window titles by them).
namespace AnswerCtl
{
    public enum TitleType
    {
        配药人员,
        审核人员
    }
}
