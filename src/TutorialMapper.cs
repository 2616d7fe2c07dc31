/*
 * Builds Tutorial objects from the tutorial XML: each tutorial element under the root becomes one
 * Tutorial with its lines, and each requirement element (begin_req, skip_req, and a line's if and
 * end_req) becomes a TutorialRequirement. An absent requirement element maps to null, which the
 * manager treats as unmet, except for a line's if condition, where null passes. Each list inside a
 * requirement stays null until its first matching child is read, so the manager's null checks skip
 * kinds that do not appear.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using DorvaDex.Data;
using Synapse.Utils;

public class TutorialMapper : IDataMapper
{
    public List<XmlObject> Map(XmlDocument doc)
    {
        List<XmlObject> tutorials = new List<XmlObject>();
        // The relative path selects only direct children of the root element named tutorial.
        foreach (XmlNode node in doc.DocumentElement.SelectNodes("tutorial"))
        {
            Tutorial tut = Map(node as XmlElement) as Tutorial;
            tutorials.Add(tut);
        }
        return tutorials;
    }

    public XmlObject Map(XmlElement element)
    {
        Tutorial tutorial = new Tutorial();
        // The name attribute becomes the manager's dictionary key; the numeric id is passed to
        // analytics when the tutorial ends.
        tutorial.NodeID = element.OwnAttributeToString("name");
        tutorial.TutorialStepID = element.OwnAttributeToInt("id");
        tutorial.Repeat = element.OwnAttributeToBool("repeat", false);


        foreach (XmlNode lineNode in element.SelectAllNodes("line"))
        {
            TutorialLine line = new TutorialLine();
            line.Character = lineNode.NodeToString("character", string.Empty);
            line.Message = lineNode.NodeToString("message", string.Empty);
            line.Activate = lineNode.NodeToString("activate", string.Empty);
            line.PointTo = lineNode.NodeToString("point_to", string.Empty);
            // Offsets are parsed with the invariant culture, so the offset text uses a period as
            // its decimal separator.
            line.XOffset = float.Parse(lineNode.NodeToString("x_offset", "0"), CultureInfo.InvariantCulture);
            line.YOffset = float.Parse(lineNode.NodeToString("y_offset", "0"), CultureInfo.InvariantCulture);
            // Requirements receive the tutorial's id so that a manual element can record which id
            // triggers them.
            line.ConditionalRequirement = MapRequirement(tutorial.TutorialID, (XmlElement)lineNode.OptimSelectSingleNode("if"));
            line.EndRequirement = MapRequirement(tutorial.TutorialID, (XmlElement)lineNode.OptimSelectSingleNode("end_req"));

            if (!string.IsNullOrEmpty(line.PointTo))
            {
                // Any line with a point_to target waits for a tap on that target; an empty end
                // requirement is created when the line has none.
                if (line.EndRequirement == null) line.EndRequirement = new TutorialRequirement();

                line.EndRequirement.WaitForPointToActivation = true;
            }
            tutorial.Lines.Add(line);
        }

        tutorial.SkipRequirement = MapRequirement(tutorial.TutorialID, (XmlElement)element.OptimSelectSingleNode("skip_req"));
        tutorial.BeginRequirement = MapRequirement(tutorial.TutorialID, (XmlElement)element.OptimSelectSingleNode("begin_req"));

        return tutorial;
    }


    private TutorialRequirement MapRequirement(string tutorialID, XmlElement rElement)
    {
        if (rElement == null) return null;

        var tr = new TutorialRequirement();

        // Defaults are chosen so an absent bound always passes: any level is at least -1, and any
        // hero count lies between -1 and int.MaxValue.
        tr.MainLevel = rElement.NodeToInt("main_level", -1);
        tr.HeroMin = rElement.NodeToInt("hero_min", -1);
        tr.HeroMax = rElement.NodeToInt("hero_max", int.MaxValue);

        XmlNode resetEarnings = rElement.OptimSelectSingleNode("reset_earnings");
        if (resetEarnings != null)
        {
            // The element's own text is the threshold, or -1 when empty.
            tr.ResetEarnings = resetEarnings.OwnNodeToInt(-1);
            string config = resetEarnings.OwnAttributeToString("config");
            if (!string.IsNullOrEmpty(config))
            {
                // The config value replaces the element value, which serves as its default.
                tr.ResetEarnings = Managers.App.GetConfigInt(config, tr.ResetEarnings);
            }
        }
        
        // Only the element's presence matters; its content is ignored, and Manual becomes this
        // tutorial's id, which the manager compares with the manually triggered id.
        if (rElement.OptimSelectSingleNode("manual") != null)
        {
            tr.Manual = tutorialID;
        }
        
        
        foreach (XmlNode objectNode in rElement.SelectAllNodes("obj"))
        {
            // The object path is the element text; a trailing '*' makes the manager test the
            // object's children instead of the object itself.
            string name = objectNode.OwnNodeToString(string.Empty);
            bool active = objectNode.OwnAttributeToBool("active", true);
            if (tr.TriggerObjects == null) tr.TriggerObjects = new List<KeyValuePair<string, bool>>();
            tr.TriggerObjects.Add(new KeyValuePair<string, bool>(name, active));
        }

        foreach (XmlNode objectNode in rElement.SelectAllNodes("completed_tutorial"))
        {
            string id = objectNode.OwnAttributeToString("id");
            // Without the completed attribute the entry requires the tutorial to be finished;
            // completed="false" requires that it is not.
            bool completed = objectNode.OwnAttributeToBool("completed", true);
            if (tr.CompletedTutorials == null) tr.CompletedTutorials = new List<KeyValuePair<string, bool>>();
            tr.CompletedTutorials.Add(new KeyValuePair<string, bool>(id, completed));
        }
        
        foreach (XmlNode itemNode in rElement.SelectAllNodes("item"))
        {
            int itemID = itemNode.OwnAttributeToInt("id");
            int amount = itemNode.OwnAttributeToInt("amount");
            if (tr.Items == null) tr.Items = new List<KeyValuePair<int, int>>();
            tr.Items.Add(new KeyValuePair<int, int>(itemID, amount));
        }

        // The level is checked for exact equality by the manager.
        foreach (XmlNode buildingNode in rElement.SelectAllNodes("building"))
        {
            int id = buildingNode.OwnAttributeToInt("id");
            int level = buildingNode.OwnAttributeToInt("level");
            if (tr.Buildings == null) tr.Buildings = new List<KeyValuePair<int, int>>();
            tr.Buildings.Add(new KeyValuePair<int, int>(id, level));
        }

        // The level here is the upgrade target, so the building must sit one level below it with
        // the upgrade available.
        foreach (XmlNode upgradeNode in rElement.SelectAllNodes("building_upgrade"))
        {
            int id = upgradeNode.OwnAttributeToInt("id");
            int level = upgradeNode.OwnAttributeToInt("level");
            if (tr.BuildingUpgrades == null) tr.BuildingUpgrades = new List<KeyValuePair<int, int>>();
            tr.BuildingUpgrades.Add(new KeyValuePair<int, int>(id, level));
        }
        
        // The level is a minimum: a generator at or above it passes.
        foreach (XmlNode upgradeNode in rElement.SelectAllNodes("generator"))
        {
            int id = upgradeNode.OwnAttributeToInt("id");
            int level = upgradeNode.OwnAttributeToInt("level");
            if (tr.Generators == null) tr.Generators = new List<KeyValuePair<int, int>>();
            tr.Generators.Add(new KeyValuePair<int, int>(id, level));
        }
        
        foreach (XmlNode itemNode in rElement.SelectAllNodes("store_item"))
        {
            int itemToID = itemNode.OwnAttributeToInt("id");
            // true requires the store item to be affordable with current gold and gems, false
            // requires it not to be.
            bool afford = itemNode.OwnAttributeToBool("afford");
            if (tr.StoreItems == null) tr.StoreItems = new List<KeyValuePair<int, bool>>();
            tr.StoreItems.Add(new KeyValuePair<int, bool>(itemToID, afford));
        }

        return tr;
    }
}
