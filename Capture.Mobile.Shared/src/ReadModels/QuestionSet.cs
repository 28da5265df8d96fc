/*
 * Sorts questions into one list per question type and keeps QuestionList, an index of id and type
 * pairs in the order questions were added. Add files a question by its QuestionType and records it
 * in the index. Remove uses the index to find which typed list holds the id, then removes it from
 * both. Questions merges the typed lists, so its order follows type first and insertion order only
 * within a type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
	public class QuestionSet
	{
		public IList<Question_Freeform> FreeformQuestions { get; } = new List<Question_Freeform>();
		public IList<Question_Numeric> NumericQuestions { get; } = new List<Question_Numeric>();
		public IList<Question_MultipleChoice> MultipleChoiceQuestions { get; } = new List<Question_MultipleChoice>();
		public IList<Question_MultipleSelect> MultipleSelectQuestions { get; } = new List<Question_MultipleSelect>();
		public IList<Question_YesNo> YesNoQuestions { get; } = new List<Question_YesNo>();

		/// <summary>
		/// Items added straight to the typed lists skip this index, so Remove cannot find them; go
		/// through Add to keep both in step.
		/// </summary>
		public IList<KeyValuePair<Guid, QuestionType>> QuestionList { get; } = new List<KeyValuePair<Guid, QuestionType>>();

		public IReadOnlyList<IQuestion> Questions()
		{
			var questions = new List<IQuestion>();
			questions.AddRange(FreeformQuestions);
			questions.AddRange(NumericQuestions);
			questions.AddRange(MultipleChoiceQuestions);
			questions.AddRange(MultipleSelectQuestions);
			questions.AddRange(YesNoQuestions);
			return questions;
		}

		public void Add(IQuestion question)
		{
			// Routing uses the settable QuestionType, not the runtime class. A mismatch throws
			// InvalidCastException before the index is touched, and an unlisted type still gets an
			// index entry but no typed-list entry.
			switch (question.QuestionType)
			{
				case QuestionType.Freeform:
					FreeformQuestions.Add((Question_Freeform)question);
					break;
				case QuestionType.Numeric:
					NumericQuestions.Add((Question_Numeric)question);
					break;
				case QuestionType.MultipleSelect:
					MultipleSelectQuestions.Add((Question_MultipleSelect)question);
					break;
				case QuestionType.YesNo:
					YesNoQuestions.Add((Question_YesNo)question);
					break;
				case QuestionType.MultipleChoice:
					MultipleChoiceQuestions.Add((Question_MultipleChoice)question);
					break;
			}

			// There is no duplicate check, so adding the same id twice gives two index entries.
			QuestionList.Add(new KeyValuePair<Guid, QuestionType>(question.QuestionId, question.QuestionType));
		}

		public void Remove(Guid questionId)
		{
			// Throws InvalidOperationException when the id was never added; with duplicates, only
			// the first pair is removed.
			var pairedQuestion = QuestionList.Where(q => q.Key == questionId).First();

			switch (pairedQuestion.Value)
			{
				case QuestionType.Freeform:
					FreeformQuestions.Remove(FreeformQuestions.Where(q => q.QuestionId == questionId).First());
					break;
				case QuestionType.Numeric:
					NumericQuestions.Remove(NumericQuestions.Where(q => q.QuestionId == questionId).First());
					break;
				case QuestionType.MultipleSelect:
					MultipleSelectQuestions.Remove(MultipleSelectQuestions.Where(q => q.QuestionId == questionId).First());
					break;
				case QuestionType.YesNo:
					YesNoQuestions.Remove(YesNoQuestions.Where(q => q.QuestionId == questionId).First());
					break;
				case QuestionType.MultipleChoice:
					MultipleChoiceQuestions.Remove(MultipleChoiceQuestions.Where(q => q.QuestionId == questionId).First());
					break;
			}

			QuestionList.Remove(pairedQuestion);
		}
	}
}
