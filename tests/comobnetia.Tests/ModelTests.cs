/*
 * Checks the ontology reader and its cache, the OBO exporter, ConceptModel's consumer events,
 * parent lookup, both kinds of score, the annotation reader, and the tagged FileFormat and
 * embedded-library calls. It runs them against a sample ontology and an annotation file copied
 * beside the test binary. Data gives every test a freshly read namespace and its own temporary
 * directory, so a test that disables a relation or rewrites a file changes nothing another test
 * sees. Tests run one at a time, as the assembly attribute below requires. Many assertions pin
 * exact counts from the sample data, so editing sample.obo or annotations.txt changes those
 * numbers.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using com.obnetia.ontology.connection;
using com.obnetia.ontology.model;
using com.obnetia.util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace com.obnetia.Tests
{
	public static class Data
	{
		/// <summary>
		/// The sample files are looked up in a data folder beside the test assembly, not in the
		/// working directory.
		/// </summary>
		public static string Obo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "sample.obo");
		public static string Annotations = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "annotations.txt");

		public static string Temp(string name)
		{
			// Each call makes a new directory named by a GUID, so two calls never return the same
			// path.
			string dir = Path.Combine(Path.GetTempPath(), "comobnetia-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return Path.Combine(dir, name);
		}

		public static ConceptMetaInformation Namespace(string root)
		{
			// The sample is parsed anew on every call, so each test gets its own concepts and
			// relations.
			OBOReader reader = new OBOReader();
			reader.FileName = Obo;
			reader.Init();
			// First throws when no namespace has a root of that name; entries without a root
			// concept are passed over.
			return reader.MetaInformation.First(m => m.Concept != null && m.Concept.name == root);
		}

		/// Reads an ontology of one namespace from the given OBO text.
		public static ConceptMetaInformation ReadOne(string obo)
		{
			OBOReader reader = new OBOReader();
			reader.FileName = Temp("one.obo");
			File.WriteAllText(reader.FileName, obo);
			reader.Init();
			// Single throws unless the text yields exactly one namespace.
			return reader.MetaInformation.Single();
		}

		public static Concept Find(ConceptModel model, string name)
		{
			return Concept.findConcept(model.Concept, name);
		}

		/// Reads the sample annotations with the columns the wizard assigns to them.
		public static GOInstanceReader Reader(ConceptModel model, string file)
		{
			GOInstanceReader reader = new GOInstanceReader();
			reader.conceptModel = model;
			reader.FileName = file;
			// The columns are zero-based: id, database, GO id, evidence, description and score, in
			// rows of six fields. A product is then keyed by id and database, as in "P1/UniProt".
			reader.DatabaseIdColumn = 0;
			reader.DatabaseNameColumn = 1;
			reader.GoIdColumn = 2;
			reader.EvidenceColumn = 3;
			reader.DescriptionColumn = 4;
			reader.ScoreColumn = 5;
			reader.NoColumns = 6;
			return reader;
		}
	}

	public class OboReaderTests
	{
		[Fact]
		public void NamespacesRelationsAlternativeIdsAndObsoleteTerms()
		{
			OBOReader reader = new OBOReader();
			reader.FileName = Data.Obo;
			reader.Init();
			Assert.Equal(new[] {"biological_process", "cellular_component"},
				reader.MetaInformation.Select(m => m.Concept.name).OrderBy(n => n));
			ConceptMetaInformation bio = Data.Namespace("biological_process");
			// The namespace has six concepts, and its ToString gives the same count.
			Assert.Equal(6, bio.Concept.AllConcepts.Length);
			// No term named "old process" can be found in it.
			Assert.Null(Concept.findConcept(bio.Concept, "old process"));
			Concept glycolysis = Concept.findConcept(bio.Concept, "glycolysis");
			Assert.Equal("\"The breakdown of glucose in sugar metabolism.\" [GOC:go_curators]", glycolysis.definition);
			// Relations run from parent to child. A relation whose toConcept is glycolysis has the
			// parent as its fromConcept, so these strings read as glycolysis is_a sugar metabolism
			// and part_of cell growth.
			Assert.Equal(new[] {"is_a sugar metabolism", "part_of cell growth"},
				glycolysis.relations.Where(r => r.toConcept == glycolysis)
					.Select(r => r.RelationType.RelationName + " " + r.fromConcept.name).OrderBy(s => s));
			Assert.Equal(new[] {"is_a", "part_of"}, bio.RelationTypes.Select(t => t.RelationName).OrderBy(n => n));
			// Looking up GO:0000020 finds metabolism through an alternative id.
			Assert.Equal("metabolism", Concept.getConceptByAcc(bio.Concept, "GO:0000020").name);
			Assert.Equal("biological_process(6 terms)", bio.ToString());
		}

		[Fact]
		public void DefinitionsOverSeveralLinesKeepEveryLine()
		{
			// In this text each continued line ends in a backslash before the newline. The reader
			// joins the three lines into one definition and drops both characters.
			ConceptMetaInformation meta = Data.ReadOne("[Term]\nid: GO:1\nname: a\nnamespace: n\ndef: \"The breakdown of \\\nsugars into \\\nglucose.\" [GOC:x]\n\n" +
				"[Term]\nid: GO:2\nname: b\nnamespace: n\nis_a: GO:1\n");
			Assert.Equal("\"The breakdown of sugars into glucose.\" [GOC:x]", meta.Concept.definition);
		}

		[Fact]
		public void CacheIsReadWhileNewerThanTheOntology()
		{
			string obo = Data.Temp("go.obo");
			string cache = obo + ".cache";
			File.Copy(Data.Obo, obo);
			// The first load reads the file and writes the cache.
			Assert.Equal(2, OBOReader.loadFromFile(obo, cache).Length);
			Assert.True(File.Exists(cache));

			// The file now holds one namespace but is dated a minute before the cache, so the
			// cache's two namespaces still come back.
			File.WriteAllText(obo, "[Term]\nid: GO:1\nname: a\nnamespace: n\n\n[Term]\nid: GO:2\nname: b\nnamespace: n\nis_a: GO:1\n");
			File.SetLastWriteTime(obo, File.GetLastWriteTime(cache).AddMinutes(-1));
			Assert.Equal(2, OBOReader.loadFromFile(obo, cache).Length);

			// Dated a minute after the cache, the file is read again, and its single namespace,
			// rooted at a, is returned.
			File.SetLastWriteTime(obo, File.GetLastWriteTime(cache).AddMinutes(1));
			ConceptMetaInformation[] fresh = OBOReader.loadFromFile(obo, cache);
			Assert.Equal("a", fresh.Single().Concept.name);
		}

		[Fact]
		public void ExportedOntologyReadsBackWithTheSameTermsAndRelations()
		{
			ConceptMetaInformation bio = Data.Namespace("biological_process");
			OBOExporter exporter = new OBOExporter();
			exporter.FileName = Data.Temp("export.obo");
			exporter.Concept = bio.Concept;
			Assert.True(exporter.initSave());

			OBOReader reader = new OBOReader();
			reader.FileName = exporter.FileName;
			reader.Init();
			Concept again = reader.MetaInformation.Single().Concept;
			// Builds one string per incoming relation: accession, name, definition, relation type
			// and parent accession. A concept with no incoming relation, such as the root, adds no
			// string of its own.
			Func<Concept, string[]> describe = root => root.AllConcepts.SelectMany(c =>
				c.relations.Where(r => r.toConcept == c).Select(r =>
					c.acc + " " + c.name + " " + c.definition + " " + r.RelationType.RelationName + " " + r.fromConcept.acc))
				.OrderBy(s => s).ToArray();
			Assert.Equal(describe(bio.Concept), describe(again));
			Assert.Contains("part_of", reader.MetaInformation.Single().RelationTypes.Select(t => t.RelationName));
		}
	}

	public class ConceptModelTests
	{
		/// <summary>
		/// Records every event it is sent, in order.
		/// </summary>
		class Recorder : com.obnetia.ontology.widgets.IConceptBrowser
		{
			public ArrayList Events = new ArrayList();
			public void setConceptModel(ConceptModel cm) { }
			public void changeConsumer(ConceptModel con, GraphChangedEventArgs args) { Events.Add(args); }
		}

		[Fact]
		public void DisablingARelationTellsEveryConsumerUntilRemoved()
		{
			ConceptModel model = new ConceptModel(Data.Namespace("biological_process"));
			Recorder recorder = new Recorder();
			model.addConsumer(recorder);
			// This is the part_of relation into glycolysis, which starts at cell growth.
			Relation rel = Data.Find(model, "glycolysis").relations.First(r => r.RelationType.RelationName == "part_of");
			model.disableRelation(rel);
			Assert.False(rel.IsNavigable);
			GraphChangedEventArgs args = (GraphChangedEventArgs)recorder.Events[0];
			Assert.True(args.RelationChanged && !args.ConceptChanged);
			Assert.Same(rel, args.Relation);
			// A relation event carries the concept the relation starts from.
			Assert.Equal("cell growth", args.Concept.name);
			model.removeConsumer(recorder);
			// After removal the recorder gets nothing more, so it still holds one event.
			model.enableRelation(rel);
			Assert.True(rel.IsNavigable);
			Assert.Single(recorder.Events);
		}
	}

	public class ConceptTests
	{
		[Fact]
		public void ParentsLeaveOutOnlyTheExcludedNames()
		{
			Concept root = Data.Namespace("biological_process").Concept;
			// The result holds glycolysis itself and the root along with other ancestors. Only
			// sugar metabolism, the name passed to exclude, is left out.
			Assert.Equal(new[] {"biological_process", "cell growth", "glycolysis", "metabolism"},
				Concept.findParentConcepts(root, "glycolysis", new[] {"sugar metabolism"}).Select(c => c.name).OrderBy(n => n));
		}
	}

	public class ScoreModelTests
	{
		[Fact]
		public void RelationScoresEndOnACycle()
		{
			// Here root is parent of a, and a and b are each other's parent, so the relations root
			// to a, b to a and a to b form a cycle.
			ConceptMetaInformation meta = Data.ReadOne("[Term]\nid: GO:1\nname: root\nnamespace: n\n\n[Term]\nid: GO:2\nname: a\nnamespace: n\nis_a: GO:1\nis_a: GO:3\n\n" +
				"[Term]\nid: GO:3\nname: b\nnamespace: n\nis_a: GO:2\n");
			ConceptModel model = new ConceptModel(meta);
			ScoreModel scores = new ScoreModel(model);
			scores.ScoredRelationTypes = meta.RelationTypes;
			// The root reaches a and b, and reaching a again through b adds nothing, so the root
			// scores 2 and the walk ends.
			Assert.Equal(2, scores.getScore(model.Concept));
			// a reaches b and, through b, itself, so a counts itself and also scores 2.
			Assert.Equal(2, scores.getScore(Data.Find(model, "a")));
		}

		[Fact]
		public void RelationScoresCountDistinctNavigableDescendantsOfScoredTypes()
		{
			ConceptMetaInformation bio = Data.Namespace("biological_process");
			ConceptModel model = new ConceptModel(bio);
			ScoreModel scores = new ScoreModel(model);
			// With no scored types every score is 0.
			Assert.Equal(0, scores.getScore(model.Concept));
			scores.ScoredRelationTypes = bio.RelationTypes;
			// Each of the five concepts below the root counts once. Cell growth reaches only
			// glycolysis, through part_of.
			Assert.Equal(5, scores.getScore(model.Concept));
			Assert.Equal(1, scores.getScore(Data.Find(model, "cell growth")));

			// Keeping only generalisation types drops part_of, so cell growth reaches nothing.
			scores.ScoredRelationTypes = bio.RelationTypes.Where(t => t.isGeneralisation()).ToArray();
			Assert.Equal(0, scores.getScore(Data.Find(model, "cell growth")));

			scores.ScoredRelationTypes = bio.RelationTypes;
			Concept metabolism = Data.Find(model, "metabolism");
			// Turning off metabolism's relation to sugar metabolism lowers metabolism's score to 1
			// and the root's from 5 to 4, with no further call on the score model.
			model.disableRelation(metabolism.relations.First(r => r.toConcept.name == "sugar metabolism"));
			Assert.Equal(1, scores.getScore(metabolism));
			Assert.Equal(4, scores.getScore(model.Concept));
		}

		[Fact]
		public void InstanceScoresCountTheProductsOfEachConcept()
		{
			ConceptModel model = new ConceptModel(Data.Namespace("biological_process"));
			ScoreModel scores = new ScoreModel(model);
			Assert.True(Data.Reader(model, Data.Annotations).init());
			// The root scores 0 even though sugar metabolism below it has two products, so
			// instance scores are not summed upward.
			scores.scoreByInstances();
			Assert.Equal(2, scores.getScore(Data.Find(model, "sugar metabolism")));
			Assert.Equal(0, scores.getScore(model.Concept));
		}
	}

	public class AnnotationTests
	{
		[Fact]
		public void ReaderAttachesProductsToEveryTermTheyCarry()
		{
			ConceptModel model = new ConceptModel(Data.Namespace("biological_process"));
			Assert.True(Data.Reader(model, Data.Annotations).init());
			// The sample file holds three products, keyed by id and database.
			Assert.Equal(3, model.ProductInstanceTable.Count);
			ProductInstance p1 = (ProductInstance)model.ProductInstanceTable["P1/UniProt"];
			// A product is attached to each term its rows name, and P1 is attached to two.
			Assert.Equal(new[] {"cell growth", "sugar metabolism"}, p1.classifiedInstances.Select(c => c.concept.name).OrderBy(n => n));
			Assert.Equal("Hexokinase", p1.description);
			ClassifiedInstance growth = Data.Find(model, "cell growth").instances.Single();
			Assert.Equal("TAS", growth.evidence);
			// Evidence and score come from their own columns of the row.
			Assert.Equal(0.5, growth.score);
		}

		[Fact]
		public void RowsOfAnotherWidthAreSkippedAndBadScoresCountAsZero()
		{
			string file = Data.Temp("annotations.txt");
			// The file has three rows: six fields with a score that is not a number; only four
			// fields; and six fields naming a term the ontology lacks.
			File.WriteAllText(file, "P1\tUniProt\tGO:0000002\tIEA\tKinase\tnot-a-number\nP2\tUniProt\tGO:0000003\tIEA\nP3\tUniProt\tGO:0000099\tIEA\tUnknown\t1\n");
			ConceptModel model = new ConceptModel(Data.Namespace("biological_process"));
			Assert.True(Data.Reader(model, file).init());
			// Only P1 is kept: P2's row has the wrong width, and P3's term is not found, so that
			// product is not added.
			Assert.Equal(new[] {"P1/UniProt"}, model.ProductInstanceTable.Keys.Cast<string>());
			// The unparsable score is read as 0.
			Assert.Equal(0, Data.Find(model, "metabolism").instances.Single().score);
			// A concept with no products has a null instances list, not an empty one.
			Assert.Null(Data.Find(model, "cell growth").instances);
		}

		[Fact]
		public void ReaderRefusesWithoutIdOrGoColumnOrFile()
		{
			ConceptModel model = new ConceptModel(Data.Namespace("biological_process"));
			GOInstanceReader reader = Data.Reader(model, Data.Annotations);
			// Each missing column makes init return false with its own message, and a missing file
			// does the same.
			reader.GoIdColumn = -1;
			Assert.False(reader.init());
			Assert.Equal("No GO term column", reader.ErrorMessage);
			reader = Data.Reader(model, Data.Annotations);
			reader.DatabaseIdColumn = -1;
			Assert.False(reader.init());
			Assert.Equal("No protein accession column", reader.ErrorMessage);
			reader = Data.Reader(model, Data.Temp("missing.txt"));
			Assert.False(reader.init());
			Assert.Equal("No such file", reader.ErrorMessage);
		}
	}

	public class LibraryCallTests
	{
		/// <summary>
		/// This class is serializable, yet DeSerialize returns null for it.
		/// </summary>
		[Serializable]
		public class UnknownToTheReader { public string Value = "x"; }

		public class NotSerializable { }

		/// <summary>
		/// Serializing this object fails part way, at the field whose type is not serializable.
		/// </summary>
		[Serializable]
		public class HalfSerializable { public string Before = "written"; public NotSerializable After = new NotSerializable(); }

		/// <summary>
		/// Runs the read on a task and fails the test after ten seconds, so a read that never ends
		/// on a damaged stream shows up as a failure instead of a hang.
		/// </summary>
		static T WithinSeconds<T>(Func<T> read)
		{
			Task<T> task = Task.Run(read);
			Assert.True(task.Wait(10000), "the read did not end");
			return task.Result;
		}

		[Fact]
		public void TaggedObjectsComeBackByTagAndUnknownTypesComeBackEmpty()
		{
			MemoryStream stream = new MemoryStream();
			Hashtable table = new Hashtable();
			table.Add("GO:0000001", 3);
			FileFormat.Serialize(stream, new[] {"names", "unknown", "table"},
				new object[] {new[] {"a", "b"}, new UnknownToTheReader(), table});
			stream.Position = 0;
			// Objects come back in the order of the tags asked for. A tag that was never written
			// and an object of an unknown type both give null.
			object[] read = FileFormat.DeSerialize(stream, new[] {"table", "missing", "unknown", "names"});
			Assert.Equal(3, ((Hashtable)read[0])["GO:0000001"]);
			Assert.Null(read[1]);
			Assert.Null(read[2]);
			Assert.Equal(new[] {"a", "b"}, (string[])read[3]);
			stream.Position = 0;
			// With no tags, DeSerialize returns every written pair of tag and object in written
			// order, with the unknown object as null.
			object[][] all = FileFormat.DeSerialize(stream);
			Assert.Equal(new[] {"names", "unknown", "table"}, all.Select(pair => (string)pair[0]));
			Assert.Null(all[1][1]);

			stream = new MemoryStream();
			// A StringBuilder, a core library type, also comes back null.
			FileFormat.Serialize(stream, new[] {"builder"}, new object[] {new System.Text.StringBuilder("core type")});
			stream.Position = 0;
			Assert.Null(FileFormat.DeSerialize(stream, new[] {"builder"})[0]);
		}

		[Fact]
		public void FailedWritesAndCutStreamsLeaveTheOtherObjectsReadable()
		{
			MemoryStream stream = new MemoryStream();
			FileFormat.Serialize(stream, new[] {"half", "names", "names", "table"},
				new object[] {new HalfSerializable(), new[] {"a"}, new[] {"b"}, new Hashtable()});
			stream.Position = 0;
			// The failed object keeps its tag with a null value, the objects after it are still
			// read, and the repeated names tag is listed once, holding its first value.
			object[][] all = WithinSeconds(() => FileFormat.DeSerialize(stream));
			Assert.Equal(new[] {"half", "names", "table"}, all.Select(pair => (string)pair[0]));
			Assert.Null(all[0][1]);
			Assert.Equal(new[] {"a"}, (string[])all[1][1]);

			// Cutting the last five bytes damages only the final object.
			stream.SetLength(stream.Length - 5);
			stream.Position = 0;
			// Asked by tag, names gives the second value written under that tag, and the cut table
			// gives null.
			object[] read = WithinSeconds(() => FileFormat.DeSerialize(stream, new[] {"names", "table"}));
			Assert.Equal(new[] {"b"}, (string[])read[0]);
			Assert.Null(read[1]);
			stream.Position = 0;
			// Read whole, the cut stream ends after the two complete tags.
			Assert.Equal(new[] {"half", "names"}, WithinSeconds(() => FileFormat.DeSerialize(stream)).Select(pair => (string)pair[0]));
		}

		[Fact]
		public void EmbeddedLibraryResolvesAndItsTypesAreKnown()
		{
			// The private resolver is called through reflection with a null sender, matching the
			// ResolveEventHandler signature.
			MethodInfo resolve = typeof(ReadEmbedded).GetMethod("LoadComponentAssembly", BindingFlags.NonPublic | BindingFlags.Static);
			Assembly library = (Assembly)resolve.Invoke(null, new object[] {null,
				new ResolveEventArgs("com.obnetia.ontology, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null")});
			Assert.Equal("com.obnetia.ontology", library.GetName().Name);
			// getType finds Concept in that same library.
			Assert.Same(library, ReadEmbedded.getType("com.obnetia.ontology.model.Concept").Assembly);
			// A second request, and one by short name, return the same Assembly object, and a name
			// that is not embedded gives null.
			Assert.Same(library, resolve.Invoke(null, new object[] {null,
				new ResolveEventArgs("com.obnetia.ontology, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null")}));
			Assert.Same(library, resolve.Invoke(null, new object[] {null, new ResolveEventArgs("com.obnetia.ontology")}));
			Assert.Null(resolve.Invoke(null, new object[] {null, new ResolveEventArgs("nothing.embedded, Version=1.0.0.0")}));
		}
	}
}
