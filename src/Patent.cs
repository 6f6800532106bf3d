/*
 * Tracks a patent through drafting and expiry on the game's tick clock. GeneratePatent keeps only
 * effects active at the concentration, sets completion draftingPeriod ticks ahead and subscribes
 * UpdateProgress to every tick. Loaded patents call Init instead, which either registers them as
 * complete or resubscribes. Once complete, UpdateProgress sets the expiry date and unsubscribes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Patent {
  public string id;
  public string[] effectIds;
  public string type;
  public int progress;
  public int initialCost;
  public int expiresOnTick;
  public int duration;
  public int draftingPeriod;
  public int completesOnTick;
  public bool playerAlerted;

  private string player;

  public Patent() {
  }

  /// <summary>
  /// Must run after loading, since player is private and not set otherwise.
  /// </summary>
  public void Init(string player) {
    this.player = player;
    if (IsComplete()) {
      Backbone.instance.currentGame.AddCompletedPatent(this);
    } else {
      StartProcess();
    }
  }

  public bool IsComplete() {
    return Backbone.instance.tickManager.tickNumber >= completesOnTick;
  }

  public bool IsExpired() {
    // Expiry is only reached after completion.
    return IsComplete() && Backbone.instance.tickManager.tickNumber >= expiresOnTick;
  }

  public string GetPlayer() {
    return player;
  }

  private void StartProcess() {
    Backbone.instance.tickManager.AddActionOnMovement(UpdateProgress, TickManager.Order.FIRST);
  }
  private void StopProcess() {
    Backbone.instance.tickManager.RemoveAction(UpdateProgress);
  }

  /// <summary>
  /// Reporting happens only when AddCompletedPatent returns false. Expiry is duration years after
  /// the current game date, converted back to a tick.
  /// </summary>
  private void UpdateProgress() {
    if (IsComplete()) {
      bool completedBefore = Backbone.instance.currentGame.AddCompletedPatent(this);
      DateTime expires = Backbone.instance.tickManager.GetCurrentDate().AddYears(duration);
      expiresOnTick = TickManager.GetTickNumberFromDateTime(expires);
      if (!completedBefore) {
        Backbone.instance.gameGUI.messageQueue.AddPatentComplete(this);
      }
      StopProcess();
    }
  }

  public string GetPercentage() {
    // The cast keeps the division in floating point. With draftingPeriod 10, completesOnTick 110
    // and tick 105: (10 - 110 + 105) / 10 * 100 gives 50%.
    return Mathf.RoundToInt(((float)draftingPeriod - completesOnTick + Backbone.instance.tickManager.tickNumber)/draftingPeriod*100f) + "%";
  }

  public static Patent GeneratePatent(ProductData d, int duration, int draftingPeriod, int cost) {
    return GeneratePatent(d.GetEffects(), d.concentration, d.type, d.player, duration, draftingPeriod, cost);
  }

  public static Patent GeneratePatent(DrugData d, string player, int duration, int draftingPeriod, int cost) {
    return GeneratePatent(d.effects, d.concentration, d.type, player, duration, draftingPeriod, cost);
  }

  private static Patent GeneratePatent(Effect[] effects, int concentration, Drug.Type type, string player, int duration, int draftingPeriod, int cost) {
    Patent patent = new Patent();
    patent.id = GetPatentId(effects, concentration, type);

    List<string> effectIds = new List<string>();
    foreach(Effect e in effects) {
      if (e != null && e.IsInRegion(concentration)) {
        effectIds.Add(e.id);
      }
    }
    patent.initialCost = cost;
    patent.effectIds = effectIds.ToArray();
    patent.type = Drug.NAME_FROM_TYPE[type];
    patent.player = player;
    patent.duration = duration;
    patent.draftingPeriod = draftingPeriod;
    patent.completesOnTick = Backbone.instance.tickManager.tickNumber + draftingPeriod;

    patent.StartProcess();
    return patent;
  }

  public static string GetPatentId(ProductData d) {
    return GetPatentId(d.GetEffects(), d.concentration, d.type);
  }

  public static string GetPatentId(DrugData d) {
    return GetPatentId(d.effects, d.concentration, d.type);
  }

  /// <summary>
  /// Ids are sorted before joining, so slot order does not matter and equal active effect sets of
  /// one type share an id.
  /// </summary>
  public static string GetPatentId(Effect[] effects, int concentration, Drug.Type type) {
    List<string> effectIds = new List<string>();
    foreach(Effect e in effects) {
      if (e != null && e.IsInRegion(concentration)) {
        effectIds.Add(e.id);
      }
    }
    effectIds.Sort();
    string id = string.Empty;
    foreach (string s in effectIds) {
      id += s;
    }
    id += type.ToString();
    return id;
  }

  public void Cancel() {
    // Integer halving refunds 50 for a cost of 101.
    int amountToPay = initialCost/2;
    CompanyData myCompany = Backbone.instance.currentGame.companyByPlayer[player];
    if (player == GameState.PLAYER) {
      Backbone.instance.money.AddMoneyGUI(amountToPay);
      Backbone.instance.currentGame.AddPatentCost(-amountToPay);
    } else {
      Backbone.instance.currentGame.companyByPlayer[player].money += amountToPay;
      myCompany.AddPatentCost(-amountToPay);
    }
    StopProcess();
    progress = 0;
    myCompany.RemovePatentInProgress(this);
    Backbone.instance.gameGUI.companyGUI.productMap.UpdateValues();
  }

  /// <summary>
  /// Orders complete (0) before expired (1), in progress (2), then null (3).
  /// </summary>
  public static int ComparePatents(Patent p1, Patent p2) {
    int i = p1 == null ? 3 : p1.GetComparableValue();
    return i.CompareTo(p2 == null ? 3 : p2.GetComparableValue());
  }
  public int GetComparableValue() {
    if (IsExpired()) {
      return 1;
    }
    if (IsComplete()) {
      return 0;
    }
    return 2;
  }
}
