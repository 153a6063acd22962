/*
 * Checks that a RunPathController at speed 4.5, going from A to B one unit apart on z, moves 0.15
 * per frame. After six frames it stands at 0.9 and eventOnOverPath has not fired; the seventh
 * frame would reach 1.05 and reports the 0.05 overshoot.
 */
using UnityEngine;
using Xunit;

public class BuildTests
{
	[Fact]
	public void RunPathControllerMovesAlongTwoTransformsAndReportsTheOvershoot()
	{
		Transform a = null, b = null;
		Engine.Load("test", () =>
		{
			a = new GameObject("A").transform;
			b = new GameObject("B").transform;
			b.position = new Vector3(0, 0, 1);
			new GameObject("Runner").AddComponent<RunPathController>().speed = 4.5f;
		});
		RunPathController runner = Object.FindObjectOfType<RunPathController>();
		float over = -1;
		runner.eventOnOverPath += o => over = o;
		runner.RunOnPath(a, b);
		for (int i = 0; i < 6; i++) { Engine.Frame(); runner.UpdateRun(); }
		Assert.Equal(0.9f, runner.transform.position.z, 3);
		Assert.Equal(-1f, over);
		Engine.Frame(); runner.UpdateRun();
		Assert.Equal(0.05f, over, 3);
	}
}
