/*
 * Checks two rules in isolation. The first is how BitmaskList turns the voucher's comma-separated
 * steps into the list PanelSwitch walks, and how BitMask maps each step code to an operation. The
 * second is how ServicesManager.Login reports to registered listeners, on success and on a network
 * failure.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The step list that PanelSwitch walks, and how ServicesManager delivers its events.</summary>
public class FlowRulesTests {

	[Fact]
	public void StepListStartsAtTheVoucherStepAndMapsEachCode() {
		BitmaskList list = new BitmaskList { StringValue = "START, CIF, CHECK_DOC, FINAL_REPORT, SMONTAGGIO_DEF" };
		// The list starts at the given step: START, before CIF, is dropped, and the spaces after
		// the commas are trimmed.
		list.GenerateBitmaskList("CIF");
		Assert.Equal(new[] { "CIF", "CHECK_DOC", "FINAL_REPORT", "SMONTAGGIO_DEF" }, list.List);
		BitMask bitMask = new BitMask();
		Assert.Equal(BitMask.OperationEnum.Cif, bitMask.GetOperation(list.List[0]));
		Assert.Equal(BitMask.OperationEnum.DocumentCheck, bitMask.GetOperation(list.List[1]));
		Assert.Equal(BitMask.OperationEnum.SignatureReport, bitMask.GetOperation(list.List[2]));
		Assert.Equal(BitMask.OperationEnum.Disassembly, bitMask.GetOperation(list.List[3]));
		// A code BitMask does not know, such as a bit string, maps to Unknown.
		Assert.Equal(BitMask.OperationEnum.Unknown, bitMask.GetOperation("10001110"));
	}

	class Listener : IEventListener {
		/// <summary>
		/// Records the type of each event received, in order.
		/// </summary>
		public List<ServicesManager.ServiceEventType> events = new List<ServicesManager.ServiceEventType>();
		public void DoEvent(ServicesManager.ServiceEventType serviceEventType, object obj) {
			events.Add(serviceEventType);
		}
	}

	[Fact]
	public void EventsReachEveryListenerOfTheTypeAndAFailureOnlyTheSender() {
		TestApp.Boot();
		Listener sender = new Listener(), other = new Listener();
		ServicesManager.instance.AddEventListener(ServicesManager.ServiceEventType.Login, sender);
		ServicesManager.instance.AddEventListener(ServicesManager.ServiceEventType.Login, other);

		ServicesManager.instance.Login(TestApp.USER, TestApp.PASSWORD, false, sender);
		// A successful login reaches both listeners of the Login type, and the sender only once.
		Assert.True(Player.WaitUntil(() => other.events.Count == 1));
		Assert.Equal(new[] { ServicesManager.ServiceEventType.Login }, sender.events);

		TestApp.StopServer();
		ServicesManager.instance.Login(TestApp.USER, TestApp.PASSWORD, false, sender);
		Assert.True(Player.WaitUntil(() => sender.events.Count == 2));
		// Gives a stray failure event time to reach the other listener before it is checked.
		Player.Run("wait 0.3");
		// With the server stopped, the failure goes only to the listener passed as sender, as
		// WWWError.
		Assert.Equal(ServicesManager.ServiceEventType.WWWError, sender.events[1]);
		Assert.Single(other.events);
	}
}
