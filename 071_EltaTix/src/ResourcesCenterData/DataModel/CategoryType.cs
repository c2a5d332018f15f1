/*
 * Numbers resource categories with explicit values 0 through 23, so each number stays fixed even
 * if members are reordered or new ones are inserted between them.
 */
namespace EltaTix.ResourcesCenterData.DataModel
{
	public enum CategoryType
	{
		Image = 0,
		Video = 1,
		Volume = 2,
		Flash = 3,
		_3DResource = 4,
		VRResource = 5,
        SubVRResource=6,
		Documents = 7,
		Cover = 8,
		Courseware = 9,
        SubCourseware=10,
        VRCourseware=11,
		Question = 12,
		InterestQuestion = 13,
		KnowledgeEx = 14,
		FigureCard = 15,
		NewWordCard = 16,
		VocabularyCard = 17,
		ExperimentObject = 18,
		ReadingObject = 19,
		LessonPlan = 20,
		Knowledge = 21,
		EBook = 22,
		Exam = 23
	}
}
