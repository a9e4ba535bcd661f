/*
 * How much a bonus target of each AddEventType gives: gold, dia, balls, seconds.
 */
public enum AddEventValue
{
    Gold = 100,
    Dia = 1,
    Ball = 1,
    Time = 10
}
