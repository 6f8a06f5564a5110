/*
 * One entry of a simple ListController list: its title and what tapping it does.
 */
using PELVIREX;

public class SimpleListElement
{
    public string title;
    public VoidMethod callback;
}
