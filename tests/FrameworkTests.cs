using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;

// The framework's rules: GCryptValue's shared store, GFSM's state changes, GRandom's weights and
// GCompress's round trip.
[Collection("Engine")]
public class FrameworkTests
{
	// A copy taken out of a dictionary writes through to the stored value (SAUserManager relies
	// on it); unset values read default, and "" for a string.
	[Fact]
	public void CryptValueCopiesShareTheirValue()
	{
		var hash = new Dictionary<int, GCryptValue<int>> { { 1, new GCryptValue<int>(5) } };
		GCryptValue<int> cv;
		hash.TryGetValue(1, out cv);
		cv.value += 3;
		Assert.Equal(8, hash[1].value);
		Assert.Equal(8, hash[1].value);

		var arr = new GCryptValue<bool>[2];
		arr[1].value = true;
		Assert.False(arr[0].value);
		Assert.True(arr[1].value);
		var names = new GCryptValue<string>[1];
		Assert.Equal(string.Empty, names[0].value);
		GCryptValue<int> none = null;
		Assert.Equal(0, none.value);
	}

	class Owner
	{
		public List<string> log = new List<string>();
		public enum E_STATE { Idle, Move }
		void OnIdleEnter() { log.Add("IdleEnter"); }
		void OnIdleUpdate() { log.Add("IdleUpdate"); }
		void OnIdleExit() { log.Add("IdleExit"); }
		protected virtual void OnMoveEnter() { log.Add("MoveEnter"); }
	}

	class Derived : Owner
	{
		protected override void OnMoveEnter() { log.Add("DerivedMoveEnter"); }
	}

	// The first state enters on the first Update; a set state takes effect on the next Update
	// (Exit, Enter, Update); stateImmediately at once; Reset goes back to the first state.
	[Fact]
	public void FsmCallsOwnerEnterUpdateExit()
	{
		var owner = new Derived();
		var fsm = new GFSM<Owner.E_STATE>();
		fsm.AddState(owner, Owner.E_STATE.Idle);
		fsm.AddState(owner, Owner.E_STATE.Move);

		fsm.Update();
		fsm.state = Owner.E_STATE.Move;
		Assert.Equal(Owner.E_STATE.Move, fsm.state);
		Assert.Equal(new[] { "IdleEnter", "IdleUpdate" }, owner.log);
		fsm.Update();
		Assert.Equal(new[] { "IdleEnter", "IdleUpdate", "IdleExit", "DerivedMoveEnter" }, owner.log);

		owner.log.Clear();
		fsm.stateImmediately = Owner.E_STATE.Idle;
		Assert.Equal(new[] { "IdleEnter" }, owner.log);

		owner.log.Clear();
		fsm.state = Owner.E_STATE.Idle;
		fsm.Update();
		Assert.Equal(new[] { "IdleUpdate" }, owner.log);

		owner.log.Clear();
		fsm.stateImmediately = Owner.E_STATE.Move;
		fsm.Reset();
		fsm.Update();
		Assert.Equal(new[] { "IdleExit", "DerivedMoveEnter", "IdleEnter", "IdleUpdate" }, owner.log);
	}

	// Picks follow the weights, zero weights never come up, and the same seed repeats the picks.
	[Fact]
	public void RandomFollowsWeightsUnderSeed()
	{
		var random = new GRandom();
		random.Add(1, 10);
		random.Add(0, 99);
		random.Add(3, 20);

		UnityEngine.Random.InitState(7);
		int[] picks = Enumerable.Range(0, 4000).Select(i => random.value).ToArray();
		UnityEngine.Random.InitState(7);
		int[] again = Enumerable.Range(0, 4000).Select(i => random.value).ToArray();

		Assert.Equal(picks, again);
		Assert.DoesNotContain(99, picks);
		Assert.InRange(picks.Count(v => v == 20), 2800, 3200);
		Assert.Equal(0, new GRandom().value);
	}

	[Fact]
	public void CompressGivesBackWhatItTook()
	{
		byte[] data = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("{\"hp\":100,\"team\":1},", 50)));
		byte[] packed = GCompress.Encoding(data);
		Assert.True(packed.Length < data.Length);
		Assert.Equal(data, GCompress.Decoding(packed));
	}
}
