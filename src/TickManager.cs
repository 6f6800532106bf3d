using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game clock. One tick is one day of game time, and tick 0 is START_DATE. Each tick has a
/// movement phase and then a production phase, each PHASE_TIME seconds long at gameSpeed 1.
/// Actions registered for a phase run once when that phase begins, grouped by Order (PRE first,
/// LAST last) and in registration order within a group. UpdateTime moves the clock on; Backbone
/// then calls DoPreMoveActions, works out movement, and calls DoActions in the same frame.
/// </summary>
public class TickManager {

	public enum State {
		movement,
		production
	}

	/// <summary>
	/// PRE movement actions run from DoPreMoveActions, before movement is worked out; every other
	/// group runs from DoActions.
	/// </summary>
	public enum Order {
		PRE,
		FIRST,
		NORMAL,
		LAST
	}

	public static readonly DateTime START_DATE = new DateTime(2001, 1, 1);
	private const float PHASE_TIME = 0.5f;

	public int tickNumber;
	public State state = State.movement;
	public float gameSpeed = 1f;

	private float time;
	private bool movementDue;
	private bool productionDue;

	private class Entry {
		public Action action;
		public Order order;
		public bool removed;
	}

	private Dictionary<State, List<Entry>> actions = new Dictionary<State, List<Entry>>() {
		{ State.movement, new List<Entry>() },
		{ State.production, new List<Entry>() }
	};

	/// <summary>
	/// Adds this frame's time. When a phase is over the clock switches to the other one, at most
	/// one switch per frame; going from production to movement starts the next tick.
	/// </summary>
	public void UpdateTime() {
		time += Time.deltaTime * gameSpeed;
		if (time < PHASE_TIME) {
			return;
		}
		time = Mathf.Min(time - PHASE_TIME, PHASE_TIME);
		if (state == State.movement) {
			state = State.production;
			productionDue = true;
		} else {
			state = State.movement;
			tickNumber++;
			movementDue = true;
		}
	}

	public void DoPreMoveActions() {
		if (movementDue) {
			RunActions(State.movement, Order.PRE, Order.PRE);
		}
	}

	public void DoActions() {
		if (movementDue) {
			movementDue = false;
			RunActions(State.movement, Order.FIRST, Order.LAST);
		}
		if (productionDue) {
			productionDue = false;
			RunActions(State.production, Order.PRE, Order.LAST);
		}
	}

	/// <summary>
	/// Runs over a copy, so actions may add or remove actions. One removed while the list runs is
	/// skipped; one added runs from the next phase on.
	/// </summary>
	private void RunActions(State s, Order from, Order to) {
		Entry[] list = actions[s].ToArray();
		for (Order o = from; o <= to; o++) {
			foreach (Entry entry in list) {
				if (entry.order == o && !entry.removed) {
					entry.action();
				}
			}
		}
	}

	public void AddActionOnProduction(Action a) {
		AddActionOnProduction(a, Order.NORMAL);
	}

	public void AddActionOnProduction(Action a, Order order) {
		AddAction(State.production, a, order);
	}

	public void AddActionOnMovement(Action a) {
		AddActionOnMovement(a, Order.NORMAL);
	}

	public void AddActionOnMovement(Action a, Order order) {
		AddAction(State.movement, a, order);
	}

	private void AddAction(State s, Action a, Order order) {
		Entry entry = new Entry();
		entry.action = a;
		entry.order = order;
		actions[s].Add(entry);
	}

	/// <summary>
	/// Removes every registration of the action, in both phases.
	/// </summary>
	public void RemoveAction(Action a) {
		foreach (List<Entry> list in actions.Values) {
			list.RemoveAll(entry => {
				if (entry.action == a) {
					entry.removed = true;
					return true;
				}
				return false;
			});
		}
	}

	/// <summary>
	/// Drops every registered action, for a new game.
	/// </summary>
	public void ClearEvents() {
		foreach (List<Entry> list in actions.Values) {
			foreach (Entry entry in list) {
				entry.removed = true;
			}
			list.Clear();
		}
		movementDue = false;
		productionDue = false;
	}

	public int GetNextTick() {
		return tickNumber + 1;
	}

	/// <summary>
	/// Restores a saved clock; the phase starts from its beginning.
	/// </summary>
	public void SetTickNumber(int tickNumber, string state) {
		this.tickNumber = tickNumber;
		this.state = (State)Enum.Parse(typeof(State), state);
		time = 0;
		movementDue = false;
		productionDue = false;
	}

	public void JumpForward(int ticks) {
		tickNumber += ticks;
	}

	public DateTime GetCurrentDate() {
		return START_DATE.AddDays(tickNumber);
	}

	public static DateTime GetDateFromYears(int years) {
		return START_DATE.AddYears(years);
	}

	public static int GetTickNumberFromDateTime(DateTime date) {
		return (int)(date - START_DATE).TotalDays;
	}

	public static int GetTickNumberFromYears(int years) {
		return GetTickNumberFromDateTime(GetDateFromYears(years));
	}

	/// <summary>
	/// A period is a calendar month; period 0 is the month of START_DATE.
	/// </summary>
	public int GetPeriodNumber() {
		return GetPeriodNumber(tickNumber);
	}

	private static int GetPeriodNumber(int tick) {
		DateTime date = START_DATE.AddDays(tick);
		return (date.Year - START_DATE.Year) * 12 + date.Month - START_DATE.Month;
	}

	public static int GetFirstTickOfPeriod(int period) {
		return GetTickNumberFromDateTime(START_DATE.AddMonths(period));
	}

	/// <summary>
	/// True on the first tick of a month.
	/// </summary>
	public bool IsNewPeriod() {
		return GetPeriodNumber(tickNumber) != GetPeriodNumber(tickNumber - 1);
	}
}
