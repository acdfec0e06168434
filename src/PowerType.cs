public enum PowerType
{
    Bird,
    Ghost
}
