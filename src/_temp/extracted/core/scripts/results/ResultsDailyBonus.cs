/*
 * A results screen that keeps every default behaviour of ResultsScreenBase.
 */
using UnityEngine;

public class ResultsDailyBonus : ResultsScreenBase
{
    public ResultsDailyBonus()
    {
    }
}
