namespace com.obnetia.ontology.model
{
	/// Index of a Gene Ontology namespace in OBOReader.MetaInformation.
	public enum DataAspect
	{
		BIOLOGICAL = 2
	}
}
