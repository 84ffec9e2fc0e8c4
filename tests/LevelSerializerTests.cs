/*
 * Round-trips a LevelDescription through GetLevelSerialization and Deserialize, and checks that
 * text which is not a level deserializes to null.
 */
using System.Collections.Generic;
using Xunit;

public class LevelSerializerTests
{
	[Fact]
	public void LevelDescriptionSurvivesSerialization()
	{
		// Every checked field gets a value other than its default, including a negative bound and
		// a negative d.x, so a field lost in the round trip fails an assertion.
		var level = new LevelSerializer.LevelDescription
		{
			t = "Portal", a = "Tester", i = 1, tp = 1,
			b = new LevelSerializer.LevelBounds { mx = -1, mz = 0, Mx = 2, Mz = 3 },
			cu = new List<LevelSerializer.SimpleCubeDescriptor>
			{
				new LevelSerializer.SimpleCubeDescriptor { p = new LevelSerializer.IntVector3 { x = 0, z = 1 }, i = CubeInstruction.Right },
				new LevelSerializer.SimpleCubeDescriptor { p = new LevelSerializer.IntVector3 { x = 2, z = 3 }, e = 1, f = 1,
					d = new LevelSerializer.IntVector3 { x = -1, z = 1 }, c = new LevelSerializer.IntVector3 { x = 90, y = 20, z = 20 } },
			},
		};

		LevelSerializer.LevelDescription copy = LevelSerializer.Deserialize(LevelSerializer.GetLevelSerialization(level));

		Assert.Equal("Portal", copy.t);
		Assert.Equal("Tester", copy.a);
		Assert.Equal(1, copy.i);
		Assert.Equal(1, copy.tp);
		Assert.Equal(-1, copy.b.mx);
		Assert.Equal(3, copy.b.Mz);
		Assert.Equal(2, copy.cu.Count);
		Assert.Equal(CubeInstruction.Right, copy.cu[0].i);
		Assert.Equal(1, copy.cu[0].p.z);
		Assert.Equal(1, copy.cu[1].e);
		Assert.Equal(1, copy.cu[1].f);
		Assert.Equal(-1, copy.cu[1].d.x);
		Assert.Equal(90, copy.cu[1].c.x);
	}

	[Fact]
	public void TextThatIsNotALevelGivesNull()
	{
		Assert.Null(LevelSerializer.Deserialize("hello, frog"));
		// Null comes back both for plain text and for text that StringZipper zipped but that holds
		// no JSON.
		Assert.Null(LevelSerializer.Deserialize(StringZipper.ZipString("not json")));
	}
}
