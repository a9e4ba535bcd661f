/*
 * Names what a bonus target gives, in the order of the bonus alert icons (coin, cash, ball, timer).
 */
public enum AddEventType
{
    Gold,
    Dia,
    Ball,
    Time
}
