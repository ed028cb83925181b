/*
 * Base tutorial step that remembers the tutorial it runs in; when it fails with the NONE action,
 * it runs itself again in that same tutorial.
 */
using UnityEngine;
using LandeLor;
using System;

public abstract class TutorialStep : ScriptableObject
{
    [Serializable]
    public enum StepFailureAction
    {
        NONE = 0,
        STEP_BACK = 1,
        RESTART = 2
    };

    protected Tutorial                  tutorial;

	public	StepFailureAction			stepFailureAction;
	
	
	public virtual void Execute( Tutorial tutorial )
	{
        this.tutorial = tutorial;
	}

	protected virtual void Fail()
	{
		switch( stepFailureAction )
		{
			case StepFailureAction.NONE:
				Execute(tutorial);
				break;
		}
	}
}
