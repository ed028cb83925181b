/*
 * Base tutorial asset that listens for its launching events and runs Execute only when the
 * tutorial is not completed and every launching condition passes.
 */
using UnityEngine;
using LandeLor;
using System.Collections.Generic;

public abstract class Tutorial : ScriptableObject
{
	public	List<TutorialNode>		nodes;
    public	bool					bCompleted;

    public  string[]                launchingEvents;
    public  Condition[]             launchingConditions;

	public	string[]				resettingEvents;

    [Space(10f)]
    public  TutorialHelpers.Step[]  steps;

	public	int Step					{ get; protected set; }

	public virtual void Init()
	{
        for (int i = 0; i < launchingEvents.Length; ++i)
        {
			EventManager.StartListening(launchingEvents[i], EvaluateConditions);
		}
		Step = 0;
		
	}

	private void EvaluateConditions()
	{
		if (bCompleted)
		{
			return;
		}
		
		// Conditions combine with AND; an empty array lets any launching event start the tutorial.
		for (int i = 0; i < launchingConditions.Length; ++i)
		{
			if (!launchingConditions[i].Evaluate(this))
			{
				return;
			}
		}
		
		Execute();
	}

	protected virtual void Execute()
    {
	}
}
