// Stand-in for the game's server: the replies to each message that GameService sends (see
// GameServer.cs). Each reply carries the keys that the managers' OnAPIResponse and the Service*Data
// parsers read, built from data.json and the user's stored state; no game rule is applied beyond
// what a reply needs.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Server
{
    public static partial class GameServer
    {
        private static void Answer(string message, JsonObject reply, JsonObject user, NameValueCollection form)
        {
            switch (message)
            {
                case "init":
                    Init(reply, user);
                    break;
                case "update_game":
                    AddGameData(reply, user);
                    break;
                case "save_state":
                    // The ad boost runs out by the server's clock; the client learns it here.
                    reply["boost_data"] = Boosts(user);
                    break;
                case "update_items":
                    reply["user_items"] = UserItems(user);
                    break;
                case "trigger_ad_boost":
                    user["boost_end"] = Now() + (long)Num(_data["config_data"]["ad_boost_duration"]);
                    reply["boost_data"] = Boosts(user);
                    break;
                case "update_boosts":
                    reply["boost_data"] = Boosts(user);
                    break;
                case "level_up":
                    // The save was taken before the client cleared its XP for the new level.
                    user["level"] = Num(user["level"]) + 1;
                    Obj(Save(user), "player")["xp"] = 0;
                    break;
                case "trigger_reset":
                    TriggerReset(reply, user);
                    break;
                case "buy_store_item":
                    BuyStoreItem(reply, user, form["item_id"]);
                    break;
                case "claim_achievement":
                    ClaimAchievement(reply, user, form["quest_id"]);
                    break;
                case "start_mission":
                case "end_mission":
                case "refill_heroes":
                    Mission(message, reply, user, form);
                    break;
                case "event_level_up":
                case "get_event_rankings":
                case "open_event_item":
                case "claim_event_rewards":
                    Event(message, reply, user, form);
                    break;
                case "bought_hc_upgrades":
                    // The client took the gems off its own count at each buy (EventUpgradeBox), and a
                    // save taken since carries that count with the upgrade's new level; on quit that
                    // save comes before this batch. So a buy (its upgrade_id is the upgrade's boost id)
                    // is charged only while no saved upgrade has reached its level.
                    var upgrades = Events(user).SelectMany(ev => Values(ev["upgrade"])).ToList();
                    foreach (var purchase in Values(Parse(FromBase64(form["purchases"]))))
                    {
                        if (!upgrades.Any(u => Num(u["boost"]["id"]) == Num(purchase["upgrade_id"]) && Num(u["level"]) >= Num(purchase["level"])))
                        {
                            Give(user, 2, -Num(purchase["hc"]));
                        }
                    }
                    reply["user_items"] = UserItems(user);
                    break;
                case "verify_purchase":
                    VerifyPurchase(reply, user, form["receipt"]);
                    break;
                default:
                    Refuse(reply, "Unknown message.");
                    break;
            }
        }

        #region Game data

        /// <summary>
        /// Offline time is the time since the user was last seen (a save or the last init), split by
        /// the ad boost (boost 1, or for ever with item 102). The event variants are not sent: the
        /// regular ones already run the current event's generators (RewardsManager), so they would pay
        /// them twice. Only a minute or more away counts as offline (is_offline), which the game
        /// welcomes back with its offline earnings popup.
        /// </summary>
        private static void Init(JsonObject reply, JsonObject user)
        {
            AddGameData(reply, user);
            reply["session_id"] = Guid.NewGuid().ToString("N");
            reply["generator_buy_multiplier"] = Num(Save(user)["generator_buy_multiplier"]);

            long now = Now(), last = (long)Num(user["last_seen"], now), away = Math.Max(0, now - last);
            if (away > 0)
            {
                long boosted = Count(user, 102) >= 1 ? away : Math.Clamp((long)Num(user["boost_end"]) - last, 0, away);
                reply["boosted_offline_time"] = boosted;
                reply["non_boosted_offline_time"] = away - boosted;
                if (away >= 60)
                {
                    reply["is_offline"] = 1;
                }
            }
            user["last_seen"] = now;
        }

        private static void AddGameData(JsonObject reply, JsonObject user)
        {
            var save = Save(user);
            foreach (string key in new[] { "client_version", "config_data", "variables", "item_data", "ad_hoc_reward", "level_data", "achievement_task_data", "location_data" })
            {
                reply[key] = _data[key].DeepClone();
            }
            reply["user_data"] = UserData(user);
            reply["user_items"] = UserItems(user);
            reply["user_units"] = Units(user);
            reply["user_generators"] = WithSaved(_data["generators"], save["generators"]);
            reply["generator_upgrades_data"] = WithSaved(_data["generator_upgrades_data"], save["generator_upgrades_data"]);
            reply["building_upgrades_data"] = WithSaved(_data["building_upgrades_data"], save["building_upgrades_data"]);
            reply["action_data"] = WithSaved(_data["action_data"], save["action_data"]);
            reply["tiered_achievement_data"] = WithSaved(_data["tiered_achievement_data"], save["tiered_achievement_data"]);
            reply["store_data"] = StoreData(user);
            reply["boost_data"] = Boosts(user);
            reply["mission_data"] = Missions(user);
            reply["active_events"] = Events(user);

            var quests = _data["quests"].DeepClone().AsArray();
            foreach (var quest in quests)
            {
                // Bit 0 of the saved progress is the claimed flag (QuestManager.MarkQuestClaimed).
                int progress = (int)Num(save["achievement_data"]?[Key(quest)]);
                quest["step_data"] = progress;
                quest["status"] = progress & 1;
            }
            reply["user_achievements"] = quests;

            if (save["user_tutorial_data"] != null)
            {
                reply["user_tutorial_data"] = save["user_tutorial_data"].DeepClone();
            }
            if (save["statistics"] != null)
            {
                reply["user_statistics"] = save["statistics"].DeepClone();
            }
        }

        /// <summary>
        /// The definitions, each with what the save holds under its id: an object of fields such as
        /// {level, time} (generators) or a plain level (upgrades, actions, achievements).
        /// </summary>
        private static JsonArray WithSaved(JsonNode definitions, JsonNode saved)
        {
            var list = definitions.DeepClone().AsArray();
            foreach (var entry in list)
            {
                JsonNode mine = saved?[Key(entry)];
                if (mine is JsonObject fields)
                {
                    Merge(entry.AsObject(), fields);
                }
                else if (mine != null)
                {
                    entry["level"] = mine.DeepClone();
                }
            }
            return list;
        }

        /// <summary>
        /// Hero levels, fragments (ep) and energy are kept by the server; work assignments come from
        /// the save's unit_data, whose elapsed time is the hero's action_time. ep_req is what the next
        /// level needs (hero_evolution_config), as Grant levels heroes up.
        /// </summary>
        private static JsonArray Units(JsonObject user)
        {
            var units = WithSaved(_data["heroes"], Obj(user, "units"));
            foreach (var hero in units)
            {
                if (Save(user)["unit_data"]?[Key(hero)] is JsonObject work)
                {
                    Merge(hero.AsObject(), work);
                    hero["action_time"] = Num(work["time"]);
                }
                hero["energy"] ??= hero["max_energy"].DeepClone();
                hero["ep_req"] = Requirement(Num(hero["level"]) + 1);
            }
            return units;
        }

        private static JsonArray StoreData(JsonObject user)
        {
            var items = _data["store_data"].DeepClone().AsArray();
            foreach (var item in items)
            {
                item["last_claim_time"] = Num(Obj(user, "claims")[Key(item)]);
            }
            return items;
        }

        private static JsonArray Missions(JsonObject user)
        {
            var missions = _data["mission_data"].DeepClone().AsArray();
            foreach (var mission in missions)
            {
                mission["completed"] = Obj(user, "missions")[Key(mission)] != null;
            }
            return missions;
        }

        /// <summary>
        /// Boost 1 is the ad boost (BoostManager, AdsButton); its value is 0 once it has run out.
        /// </summary>
        private static JsonArray Boosts(JsonObject user)
        {
            long end = (long)Num(user["boost_end"]);
            return new JsonArray(new JsonObject { ["id"] = 1, ["value"] = end > Now() ? 1 : 0, ["end_time"] = end });
        }

        /// <summary>
        /// Each event starts at its start_offset from the first time the server shows it. Level, claim
        /// status and chests opened are kept by the server; XP, heroes, upgrade levels and generator
        /// levels come from the save.
        /// </summary>
        private static JsonArray Events(JsonObject user)
        {
            var events = _data["events"].DeepClone().AsArray();
            foreach (var ev in events)
            {
                string id = Key(ev);
                var mine = Obj(Obj(user, "events"), id);
                JsonNode saved = Save(user)["event_data"]?[id];
                ev["start_time"] = (Obj(_state, "event_starts")[id] ??= Now() + (long)Num(ev["start_offset"])).DeepClone();
                ev["level"] = Num(mine["level"], 1);
                ev["status"] = Num(mine["status"]);
                ev["xp"] = Num(saved?["xp"]);
                ev["hero_data"] = Values(saved?["hero_data"]);
                foreach (var bought in Values(saved?["upgrade_data"]))
                {
                    var upgrade = Find(ev["upgrade"], bought["upgrade_id"].ToString());
                    if (upgrade != null)
                    {
                        upgrade["level"] = bought["level"].DeepClone();
                    }
                }
                ev["generator"] = WithSaved(ev["generator"], Save(user)["generators"]);
            }
            return events;
        }

        #endregion

        #region Items

        private static JsonObject Items(JsonObject user)
        {
            return Obj(Save(user), "items");
        }

        private static double Count(JsonObject user, int itemID)
        {
            return Num(Items(user)[itemID.ToString()]);
        }

        /// <summary>
        /// Counts never go below zero.
        /// </summary>
        private static void Give(JsonObject user, int itemID, double number)
        {
            Items(user)[itemID.ToString()] = Math.Max(0, Count(user, itemID) + number);
        }

        private static JsonArray UserItems(JsonObject user)
        {
            var list = new JsonArray();
            foreach (var pair in Items(user))
            {
                list.Add(new JsonObject { ["id"] = Int(pair.Key), ["number"] = Num(pair.Value) });
            }
            return list;
        }

        private static JsonObject Reward(int itemID, double number)
        {
            return new JsonObject { ["id"] = itemID, ["number"] = number };
        }

        /// <summary>
        /// The game adds rewards of its own items itself (QuestManager, ItemManager keeps its own count
        /// of items that are not server_only) and takes server_only counts from user_items.
        /// Fragments ({hero id: count}) raise the hero a level each time they reach the next level's
        /// requirement in config hero_evolution_config; the first level acquires the hero.
        /// </summary>
        private static void Grant(JsonObject reply, JsonObject user, JsonArray rewards, JsonObject fragments = null)
        {
            foreach (var reward in rewards)
            {
                Give(user, (int)Num(reward["id"]), Num(reward["number"]));
            }
            reply["new_items"] = rewards;
            reply["user_items"] = UserItems(user);
            reply["show_reward_popup"] = true;
            if (fragments == null || fragments.Count == 0)
            {
                return;
            }

            var changes = new JsonArray();
            foreach (var pair in fragments)
            {
                var unit = Obj(Obj(user, "units"), pair.Key);
                double level = Num(unit["level"]), ep = Num(unit["ep"]) + Num(pair.Value);
                var change = new JsonObject { ["unit_id"] = Int(pair.Key), ["start_level"] = level, ["start_ep"] = Num(unit["ep"]) };
                for (double req; (req = Requirement(level + 1)) > 0 && ep >= req; level++)
                {
                    ep -= req;
                }
                unit["level"] = level;
                unit["ep"] = ep;
                change["level"] = level;
                change["ep"] = ep;
                changes.Add(change);
            }
            reply["new_fragments"] = fragments;
            reply["new_units"] = changes;
            reply["user_units"] = Units(user);
        }

        /// <summary>
        /// Fragments needed to reach the level; 0 past the end of the table.
        /// </summary>
        private static double Requirement(double level)
        {
            double req = 0;
            foreach (var step in _data["config_data"]["hero_evolution_config"].AsArray())
            {
                req = Num(step["level"]) == level ? Num(step["req"]) : req;
            }
            return req;
        }

        /// <summary>
        /// The client's own formula (ProgressionManager.GetTotalResetCurrencyAmount) over the lifetime
        /// sand dollars earned in the save's statistics.
        /// </summary>
        private static double ResetCurrency(JsonObject user)
        {
            var config = _data["config_data"];
            double earned = Num(Save(user)["statistics"]?["sc_earned"]);
            return Math.Floor(Num(config["reset_currency_coefficient"], 1) * Math.Sqrt(earned / Num(config["reset_currency_threshold"], 1)));
        }

        /// <summary>
        /// The client has already zeroed its sand dollars in the save (ItemManager.ResetItems); here the
        /// village generators start over and the reset currency is paid out.
        /// </summary>
        private static void TriggerReset(JsonObject reply, JsonObject user)
        {
            var generators = Obj(Save(user), "generators");
            foreach (var generator in _data["generators"].AsArray())
            {
                generators.Remove(Key(generator));
            }
            Merge(generators, _data["new_account"]["save"]["generators"].AsObject());
            Give(user, 3, ResetCurrency(user) - Count(user, 3));
            reply["user_generators"] = WithSaved(_data["generators"], generators);
            reply["user_items"] = UserItems(user);
        }

        /// <summary>
        /// Paid from the items of the save sent with the request: hc_cost in gems (2), sc_cost in sand
        /// dollars (1). Grants hc gems, one of item_id, the item list, and for instant_reset the reset
        /// currency. Timed claims (claim_duration) wait for their time.
        /// </summary>
        private static void BuyStoreItem(JsonObject reply, JsonObject user, string id)
        {
            JsonNode item = Find(_data["store_data"], id);
            long claimDuration = (long)Num(item?["claim_duration"]);
            if (item == null || item["product_id"] != null || item["offerwall"] != null)
            {
                Refuse(reply, "This item can't be bought here.");
            }
            else if (claimDuration > 0 && Now() - Num(Obj(user, "claims")[id]) < claimDuration)
            {
                Refuse(reply, "Come back later for this one!");
            }
            else if (Count(user, 2) < Num(item["hc_cost"]))
            {
                Refuse(reply, "Not enough gems!");
            }
            else if (Count(user, 1) < Num(item["sc_cost"]))
            {
                Refuse(reply, "Not enough sand dollars!");
            }
            else
            {
                Give(user, 2, -Num(item["hc_cost"]));
                Give(user, 1, -Num(item["sc_cost"]));
                if (claimDuration > 0)
                {
                    Obj(user, "claims")[id] = Now();
                }
                var contents = Contents(item);
                if (item["instant_reset"] != null)
                {
                    contents.Add(Reward(3, Math.Max(0, ResetCurrency(user) - Count(user, 3))));
                }
                // A hero pack's fragments: {"fragment": [{id, number}]}.
                var fragments = new JsonObject();
                foreach (var fragment in Values(item["fragments"]?["fragment"]))
                {
                    fragments[Key(fragment)] = Num(fragment["number"]);
                }
                Grant(reply, user, contents, fragments);
                reply["store_data"] = StoreData(user);
            }
        }

        private static JsonArray Contents(JsonNode storeItem)
        {
            var contents = new JsonArray();
            if (Num(storeItem["hc"]) > 0)
            {
                contents.Add(Reward(2, Num(storeItem["hc"])));
            }
            if (Num(storeItem["item_id"]) > 0)
            {
                contents.Add(Reward((int)Num(storeItem["item_id"]), 1));
            }
            foreach (var entry in Values(storeItem["item"]))
            {
                contents.Add(Reward((int)Num(entry["id"]), Num(entry["number"])));
            }
            return contents;
        }

        /// <summary>
        /// Quest rewards are paid once per quest. The claim bit is also set in the saved progress so
        /// init reports the quest as claimed.
        /// </summary>
        private static void ClaimAchievement(JsonObject reply, JsonObject user, string id)
        {
            JsonNode quest = Find(_data["quests"], id);
            var claimed = Obj(user, "claimed_quests");
            if (quest == null || claimed[id] != null)
            {
                Refuse(reply, "This quest has already been claimed.");
                return;
            }
            claimed[id] = 1;
            var progress = Obj(Save(user), "achievement_data");
            progress[id] = (int)Num(progress[id]) | 1;
            Grant(reply, user, new JsonArray(Reward((int)Num(quest["reward"]["id"]), Num(quest["reward"]["amount"]))));
        }

        /// <summary>
        /// A receipt is paid only once the billing stand-in marked it (PaidReceipts), and is used once.
        /// It is matched by its transaction id: the "orderId" of the Google Play purchase data that
        /// IAPDroidManager sends as "receipt". Its "productId" names the store item that is granted.
        /// </summary>
        private static void VerifyPurchase(JsonObject reply, JsonObject user, string receipt)
        {
            string transaction = ReceiptField(receipt, "orderId"), product = ReceiptField(receipt, "productId");
            JsonObject used = Obj(_state, "used_receipts");
            JsonNode item = null;
            foreach (var entry in _data["store_data"].AsArray())
            {
                item = (string)entry["product_id"] == product && product != null ? entry : item;
            }
            if (transaction == null || item == null || !PaidReceipts.Contains(transaction) || used[transaction] != null)
            {
                Refuse(reply, "The purchase could not be verified.");
                return;
            }
            used[transaction] = Now();
            Grant(reply, user, Contents(item));
            reply["product_id"] = product;
            reply["purchase_type"] = "hc";
            reply["quantity"] = Num(item["hc"]);
            reply["currency_type"] = "USD";
            reply["expected_gross"] = item["price"]?.DeepClone();
            reply["sc"] = 0;
        }

        /// <summary>
        /// Read by key rather than parsed, so that escaped quotes left in the forwarded receipt do not
        /// matter.
        /// </summary>
        private static string ReceiptField(string receipt, string key)
        {
            var match = Regex.Match(receipt ?? string.Empty, key + @"\\*""\s*:\s*\\*""([^""\\]*)");
            return match.Success ? match.Groups[1].Value : null;
        }

        #endregion

        #region Missions and events

        /// <summary>
        /// Energy is spent on start and refilled by refills (item 5 first, then gems); a win marks the
        /// mission completed. The mission's rewards were already added by the client
        /// (MissionMapController.AwardEarnedItems) and reach the server with its next save, except
        /// the server_only ones (gems), whose count the client takes from user_items: a win pays
        /// those of its nodes here.
        /// </summary>
        private static void Mission(string message, JsonObject reply, JsonObject user, NameValueCollection form)
        {
            var heroIDs = new List<string>();
            foreach (var id in Values(form["hero_ids"] == null ? null : Parse(form["hero_ids"])))
            {
                heroIDs.Add(id.ToString());
            }
            var config = _data["config_data"];
            if (message == "start_mission")
            {
                double cost = Num(Find(_data["mission_data"], form["mission_id"])?["energy"]);
                foreach (string id in heroIDs)
                {
                    var unit = Obj(Obj(user, "units"), id);
                    double max = Num(Find(_data["heroes"], id)?["max_energy"]), last = Num(unit["last_energy_update"]);
                    double energy = Math.Min(max, Num(unit["energy"], max) + Math.Floor((Now() - last) / Num(config["energy_timer"], 60)));
                    unit["energy"] = Math.Max(0, energy - cost);
                    unit["last_energy_update"] = Now();
                }
            }
            else if (message == "refill_heroes")
            {
                double refills = Math.Min(Count(user, 5), heroIDs.Count);
                double gems = (heroIDs.Count - refills) * Num(config["gems_per_energy_refill"], 1);
                if (Count(user, 2) < gems)
                {
                    Refuse(reply, "Not enough gems!");
                    return;
                }
                Give(user, 5, -refills);
                Give(user, 2, -gems);
                foreach (string id in heroIDs)
                {
                    var unit = Obj(Obj(user, "units"), id);
                    unit["energy"] = Num(Find(_data["heroes"], id)?["max_energy"]);
                    unit["last_energy_update"] = Now();
                }
                reply["user_items"] = UserItems(user);
            }
            else if (form["results"] != null && Num(Parse(form["results"])["win"]) > 0)
            {
                Obj(user, "missions")[form["mission_id"]] = 1;
                foreach (var node in Values(Find(_data["mission_data"], form["mission_id"])?["node"]))
                {
                    if (Find(_data["item_data"], node["item_id"].ToString())?["server_only"] != null)
                    {
                        Give(user, (int)Num(node["item_id"]), Num(node["amount"]));
                    }
                }
                reply["user_items"] = UserItems(user);
            }
            reply["user_units"] = Units(user);
            reply["mission_data"] = Missions(user);
        }

        private static void Event(string message, JsonObject reply, JsonObject user, NameValueCollection form)
        {
            string id = form["event_id"];
            JsonNode ev = Find(_data["events"], id);
            if (ev == null)
            {
                Refuse(reply, "This event is over.");
                return;
            }
            var mine = Obj(Obj(user, "events"), id);
            if (message == "event_level_up")
            {
                // The save was taken before the client cleared the event XP for the new level.
                mine["level"] = Int(form["level"]);
                Obj(Obj(Save(user), "event_data"), id)["xp"] = 0;
            }
            else if (message == "get_event_rankings")
            {
                var rankings = Rankings(ev, user, out int rank);
                reply["event_rankings"] = rankings;
                reply["event_player_rank"] = new JsonArray(new JsonObject { ["rank"] = rank, ["level"] = Num(mine["level"], 1) });
            }
            else if (message == "open_event_item")
            {
                // Each chest gives the next reward of event_reward in turn: one item, or one fragment.
                int number = Int(form["number"]), opened = (int)Num(mine["opened"]);
                Give(user, (int)Num(ev["event_reward_currency"]), -number * Num(ev["event_reward_cost"]));
                var items = new JsonArray();
                var fragments = new JsonObject();
                var rewards = ev["event_reward"].AsArray();
                for (int i = 0; i < number; i++)
                {
                    var reward = rewards[(opened + i) % rewards.Count];
                    if (Num(reward["unit_id"]) > 0)
                    {
                        fragments[reward["unit_id"].ToString()] = Num(fragments[reward["unit_id"].ToString()]) + 1;
                    }
                    else
                    {
                        items.Add(Reward((int)Num(reward["item_id"]), 1));
                    }
                }
                mine["opened"] = opened + number;
                Grant(reply, user, items, fragments);
            }
            else if (Num(mine["status"]) > 0)
            {
                Refuse(reply, "These rewards have already been claimed.");
            }
            else
            {
                Rankings(ev, user, out int rank);
                var items = new JsonArray();
                var fragments = new JsonObject();
                foreach (var tier in ev["ranking_reward"].AsArray())
                {
                    if (rank < Num(tier["rank"]["min"]) || rank > Num(tier["rank"]["max"]))
                    {
                        continue;
                    }
                    foreach (var item in Values(tier["item"]))
                    {
                        items.Add(Reward((int)Num(item["item_id"]), Num(item["amount"])));
                    }
                    foreach (var fragment in Values(tier["hero_fragments"]))
                    {
                        fragments[fragment["id"].ToString()] = Num(fragment["amount"]);
                    }
                }
                mine["status"] = 1;
                Grant(reply, user, items, fragments);
            }
            if (message == "claim_event_rewards")
            {
                // The popup claims again every frame until the event reports its rewards claimed.
                reply["active_events"] = Events(user);
            }
        }

        /// <summary>
        /// The event's rivals from data.json and the player, by event level; the player ranks below
        /// rivals of the same level.
        /// </summary>
        private static JsonArray Rankings(JsonNode ev, JsonObject user, out int rank)
        {
            var entries = new List<JsonObject>();
            foreach (var rival in ev["rankings"].AsArray())
            {
                entries.Add(new JsonObject { ["user_id"] = "rival" + entries.Count, ["name"] = rival["name"].DeepClone(), ["level"] = Num(rival["level"]) });
            }
            var player = new JsonObject { ["user_id"] = user["user_id"].DeepClone(), ["name"] = user["name"].DeepClone(), ["level"] = Num(Obj(Obj(user, "events"), Key(ev))["level"], 1) };
            entries.Add(player);
            var list = new JsonArray();
            rank = 0;
            foreach (var entry in entries.OrderByDescending(entry => Num(entry["level"])))
            {
                entry["rank"] = list.Count + 1;
                rank = entry == player ? list.Count + 1 : rank;
                list.Add(entry);
            }
            return list;
        }

        #endregion
    }
}
