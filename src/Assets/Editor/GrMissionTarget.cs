/*
 * Holds one mission target, an animal name paired with a required count, and converts it to and
 * from an XML element with child "name" and "count" nodes; equality compares both fields by value.
 */
using System.Xml;

public class GrMissionTarget {
	private string mAnimalName;
	private int    mCount;
	
	public GrMissionTarget() {
		mAnimalName = null;
		mCount = 0;
	}
	
	public GrMissionTarget(string name, int count) {
		mAnimalName = name;
		mCount = count;
	}
	/// <summary>
	/// Returns false when the name is absent or the count is missing or not positive. The name may
	/// already be set when this happens. The -1 default makes a missing count fail the same check.
	/// </summary>
	public bool loadFromXml(XmlNode rootNode) {
		mAnimalName = GrXml.getString(rootNode, "name", null);
		if (mAnimalName == null) {
			GrDebug.warning("Ignoring saved mission as it's missing an animal name in the target table.");
			return false;
		}
		mCount = GrXml.getInt(rootNode, "count", -1);
		 if (mCount <= 0) {
			GrDebug.warning("Ignoring saved mission as animal " + mAnimalName + " has an invalid count in the target table.");
			return false;
		}
		return true;
	}

	public XmlNode createXmlNode(XmlDocument doc) {
		XmlNode animalNode = doc.CreateElement("animal");
		XmlNode node = doc.CreateElement("name");
		node.InnerXml = mAnimalName;
		animalNode.AppendChild(node);		
		node = doc.CreateElement("count");
		node.InnerXml = mCount.ToString();
		animalNode.AppendChild(node);
		return animalNode;
	}
	
	public string name {
		get { return mAnimalName; }
	}
	
	public int count {
		get { return mCount; 
		}
	}
	
	/// <summary>
	/// Casting to object makes the null checks below compare references instead of recursing into
	/// this operator.
	/// </summary>
	public static bool operator == (GrMissionTarget target1, GrMissionTarget target2) {
		if(object.ReferenceEquals(target1, target2)) {
			return true;
		}
		if(((object)target1 == null) || ((object)target2 == null)) {
			return false;
		}
		
		if(target1.name == target2.name && target1.count == target2.count) {
			return true;
		}
		
		return false;
	}
	
	public static bool operator !=(GrMissionTarget target1, GrMissionTarget target2) {
		return !(target1 == target2);
	}
}
