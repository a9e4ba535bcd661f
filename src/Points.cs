/*
 * Names the points a basket target gives (the number after P), in the order of its point panels.
 */
public enum Points
{
    P10,
    P20,
    P30,
    P50,
    Size
}
